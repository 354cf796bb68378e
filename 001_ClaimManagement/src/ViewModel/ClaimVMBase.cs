/*
 * Declares the refresh, add, delete and edit operations of a claim view model; it has no modifier,
 * so it is internal.
 */
using System.Windows;
using Claim_Management.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Claim_Management.Library;
using ClaimManagementLib.Model;
using System.Data.SQLite;
namespace Claim_Management.ViewModel
{
    interface ClaimVMBase
    {
        void Refresh();

        void Add();

        void Delete();

        void Edit();
    }
}

/*
 * Runs the add and edit form for an insurer, bound to an InsurersViewModel. The caller sets Mode
 * to "Add" or "Edit" before the window loads. The save handler checks that a name is present,
 * checks the email format when one is typed, asks for confirmation, and then calls Add or Edit on
 * the view model. Any other Mode value makes save do nothing.
 */
using Claim_Management.Library;
using Claim_Management.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;

using System.Data;
using System.Linq;

namespace Claim_Management.View
{
    /// <summary>
    /// Interaction logic for InsurersDlg.xaml
    /// </summary>
    public partial class InsurersDlg : Window
    {
         public string Mode { get; set; }

        public InsurersDlg()
        {
            InitializeComponent();
            this.Loaded += InsurersDlg_Loaded;
          }

         public InsurersViewModel Vm
        {
            get
            {
                return (InsurersViewModel)DataContext;
            }
        }


    void InsurersDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Mode must already be set, since it becomes part of the command parameter; "Add"
            // gives "AddDlg".
            btnSave.CommandParameter = Mode + "Dlg";
            btnSave.Content = "Save";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

        }
        private void  btnSave_Click(object sender, RoutedEventArgs e)
        {

                if (string.IsNullOrEmpty(Vm.Master_Insurers_NewInstance.Name))
                {
                    MessageBox.Show("Name is Required!");
                    return;
                }

                if ( (txtEmail.Text.Trim().Length > 0)  &&  (!Regex.IsMatch(txtEmail.Text, @"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$")))
               {

                   MessageBox.Show("Enter a valid email");
                   txtEmail.Select(0, txtEmail.Text.Length);
                   txtEmail.Focus();
                   return;

               }

                // If the user answers No, the dialog stays open with the edits kept.
                if (Mode == "Add" && MessageBox.Show("Do you want to Add New Insurer? ", "Message", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    UiServices.SetBusyState();
                    Vm.Add();
                    this.Close();
                }
                if (Mode == "Edit" && MessageBox.Show("Do you want to Edit Insurer? " + Vm.SelectedMaster_Insurers.Name, "Message", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    UiServices.SetBusyState();
                    Vm.Edit();
                    this.Close();

                }

        }

    }
}

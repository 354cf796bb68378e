using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Claim_Management.Library;
using Claim_Management.ViewModel;

namespace Claim_Management.View
{
    /// <summary>
    /// Bills a survey: its fees, the tax on the valuation fee and the next bill number.
    /// </summary>
    public partial class BillingDlg : Window
    {
        public BillingDlg()
        {
            InitializeComponent();
            this.Loaded += BillingDlg_Loaded;
        }

        public BillingViewModel Vm
        {
            get { return (BillingViewModel)DataContext; }
        }

        void BillingDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Vm.loadDefaultData();
        }

        private void cmbRefNo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UiServices.SetBusyState();
            Vm.loadClaimDetails(cmbRefNo.SelectedItem as string);
        }

        /// <summary>
        /// A fee, rate or count was written to the claim: the fees and total are worked out again.
        /// </summary>
        private void Fee_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            Vm.RefreshTotals();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The screen starts with a blank claim, and a reference that loads none leaves it null.
            if (Vm.ClaimDetails == null || Vm.ClaimDetails.ref_no == null)
            {
                MessageBox.Show("Choose a Ref No that has a survey", "Message");
                return;
            }
            UiServices.SetBusyState();
            Vm.Save();
            MessageBox.Show("Bill No " + Vm.ClaimDetails.Bill_No + " saved", "Message");
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

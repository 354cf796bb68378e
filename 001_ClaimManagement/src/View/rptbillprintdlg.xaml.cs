/*
 * Prints the bill for one claim, found by a bill number the user types or picks through the Search
 * window. Print reads the claim, its insurer when it has one, and the first settings row.
 * PrintReport then puts insurer name and address on the claim, fills in the total in words and the
 * STC number, and passes one-row lists of claim and settings to the Billing report. The report
 * definition comes from a Billing.rdlc file beside the executable when one exists, and otherwise
 * from the copy embedded in the assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Claim_Management.Library;
using ClaimManagementLib.Model;
using Dapper;

namespace Claim_Management.View
{
    /// <summary>
    /// Interaction logic for rptbillprintdlg.xaml
    /// </summary>
    public partial class RptBillPrintDlg : Window
    {
        /// <summary>
        /// Filled on each Print from the claim's insurer id; null when the claim has none.
        /// </summary>
        public Master_Insurers MasterInsurers { get; set; }
        public Master_Settings MasterSettings { get; set; }
        public Claim_Details selectedClaim_Details { get; set; }

        public RptBillPrintDlg()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(RptBillPrintDlg_Loaded);
        }

        void RptBillPrintDlg_Loaded(object sender, RoutedEventArgs e)
        {
            LoadScreen();
        }

        void LoadScreen()
        {
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();

            // Replaced below by the query result; a blank bill number returns here with no message
            // and nothing printed.
            selectedClaim_Details = new Claim_Details();

            if (TxtBillNumber.Text == null || TxtBillNumber.Text.Trim().Length == 0)
            {
                return;
            }

            var cnn = DBHelper.Instance.DBFactory;
            // The bill number is passed as a parameter; if several claims share it, only the first
            // returned row is used, and no match gives null.
            selectedClaim_Details = cnn.Query<Claim_Details>("SELECT * FROM Claim_Details Where Bill_No = @BillNo", new { BillNo = TxtBillNumber.Text.Trim() }).FirstOrDefault();
            if (selectedClaim_Details != null)
            {
                // Cleared first so an insurer found on an earlier print is not carried onto a
                // claim that has none.
                MasterInsurers = null;
                if (selectedClaim_Details.Insurers_Id.HasValue)
                    MasterInsurers = cnn.GetList<Master_Insurers>("Where ID = " + selectedClaim_Details.Insurers_Id.ToString()).FirstOrDefault();
            }
            // Only the first settings row is used.
            MasterSettings = cnn.Query<Master_Settings>("SELECT * FROM Master_Settings").FirstOrDefault();
            // An unknown bill number ends the click without any message.
            if (selectedClaim_Details != null)
            {
                PrintReport();
            }

            return;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            Search _objSearch = new Search();
            _objSearch.Owner = Application.Current.MainWindow;
            _objSearch.ShowDialog();
            // The bill number is copied only when the search left both a selected claim and a
            // selected reference; otherwise the text box stays as it was.
            if (_objSearch.Vm.selected_claimDetails != null && _objSearch.SelectedRef != null)
            {
                TxtBillNumber.Text = _objSearch.Vm.selected_claimDetails.Bill_No.ToString();
                btnPrint.Focus();
            }
        }

        void PrintReport()
        {
            UiServices.SetBusyState();

            var prv = new PrintPreview();
            prv.Owner = Application.Current.MainWindow;

            var datasource = new Microsoft.Reporting.WinForms.ReportDataSource();
            var datasource2 = new Microsoft.Reporting.WinForms.ReportDataSource();

            // The report receives only claim and settings data, so insurer name and address travel
            // on the claim row; without an insurer those fields keep whatever the claim already
            // held.
            if (MasterInsurers != null)
            {
                selectedClaim_Details.InsurersName = MasterInsurers.Name;
                selectedClaim_Details.InsurersAddress = MasterInsurers.Address;
            }

            // Sums the five fees, counting missing ones as zero: Valuation 1000, DA null,
            // Conveyance 200, Photo 50 and Service_Tax 150 give 1400, which is then turned into
            // words for the bill.
            decimal _tot = 0;

            _tot += selectedClaim_Details.Valuation_Fee.HasValue ? selectedClaim_Details.Valuation_Fee.Value : 0;
            _tot += selectedClaim_Details.DA_Fee.HasValue ? selectedClaim_Details.DA_Fee.Value : 0;
            _tot += selectedClaim_Details.Conveyance_Fee.HasValue ? selectedClaim_Details.Conveyance_Fee.Value : 0;
            _tot += selectedClaim_Details.Photo_Fee.HasValue ? selectedClaim_Details.Photo_Fee.Value : 0;
            _tot += selectedClaim_Details.Service_Tax_Fee.HasValue ? selectedClaim_Details.Service_Tax_Fee.Value : 0;

            selectedClaim_Details.RSinWords = Number2WordUtility.AmountToWords(_tot);
            // STC_No reaches the report through the claim's Remarks field, overwriting any remark
            // loaded with the claim; a null or empty number becomes an empty string.
            selectedClaim_Details.Remarks = String.IsNullOrEmpty(MasterSettings.STC_No) ? "" : MasterSettings.STC_No;

            datasource.Name = "ClaimDetails";
            // Both sources are wrapped in one-item lists because the report data sources are given
            // collections.
            datasource.Value = new List<Claim_Details>() { selectedClaim_Details };
            prv.reportViewer.LocalReport.DataSources.Add(datasource);

            datasource2.Name = "Settings";
            datasource2.Value = new List<Master_Settings>() { MasterSettings };
            prv.reportViewer.LocalReport.DataSources.Add(datasource2);

            System.IO.Stream fileStream = null;

            // A Reports\Billing.rdlc file under the startup folder takes precedence over the
            // embedded copy, so the bill layout can be replaced on disk without rebuilding.
            if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports\\Billing.rdlc"))
            {
                fileStream = System.IO.File.OpenRead(System.Windows.Forms.Application.StartupPath + "\\Reports\\Billing.rdlc");
            }
            else
            {
                fileStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Claim_Management.Reports.Billing.rdlc");
            }

            // The stream is disposed once the definition is loaded, whichever source it came from.
            using (fileStream)
                prv.reportViewer.LocalReport.LoadReportDefinition(fileStream);
            prv.reportViewer.RefreshReport();
            prv.ShowDialog();
        }
        
    }
}

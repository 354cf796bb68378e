/*
 * Builds a survey ledger report over claims picked one of three ways: by claim date range, by bill
 * date range, or by insurer. When the window loads it fills the insurer combo and the settings
 * list, and it presets both date ranges to run from one year back to today. The Print button
 * queries Claim_Details for the checked mode. PrintLedger then passes those rows and the settings
 * list read at load to the embedded rptSurveyLedger report, shown in a modal preview.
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
    /// Interaction logic for RptSurveyLedgerDlg.xaml
    /// </summary>
    public partial class RptSurveyLedger : Window
    {
        /// <summary>
        /// Display list for the insurer combo; each Name is overwritten at load with name and
        /// address joined, so it no longer holds the bare name.
        /// </summary>
        public List<Master_Insurers> Master_Insurers { get; set; }
        public List<Master_Settings> MasterSettings { get; set; }
        public List<Claim_Details> selectedClaim_Details { get; set; }

        public RptSurveyLedger()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(RptSurveyLedger_Loaded);
        }

        void RptSurveyLedger_Loaded(object sender, RoutedEventArgs e)
        {
            LoadScreen();
        }

        void LoadScreen()
        {
            UiServices.SetBusyState();

            var cnn = DBHelper.Instance.DBFactory;
            Master_Insurers = cnn.Query<Master_Insurers>("SELECT * FROM Master_Insurers order by Name").ToList();
            // Joins trimmed name and address with " - ", and a null part becomes empty: Name
            // "North " with a null Address becomes "North - ".
            Master_Insurers.ForEach(s => s.Name = (s.Name == null ? "" : s.Name.Trim()) + " - " + (s.Address == null ? "" : s.Address.Trim()));
            // Kept as a whole list because it is handed unchanged to the report's Settings data
            // source on every print.
            MasterSettings = cnn.Query<Master_Settings>("SELECT * FROM Master_Settings").ToList();
            cmbInsurer.ItemsSource = Master_Insurers;
            claimFrom.Text = DateTime.Today.AddYears(-1).ToShortDateString();
            claimTo.Text = DateTime.Today.ToShortDateString();
            billFrom.Text = DateTime.Today.AddYears(-1).ToShortDateString();
            billTo.Text = DateTime.Today.ToShortDateString();
            // Selecting by claim date is the default mode.
            rbtnByClaim.IsChecked = true;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Starts empty on each click, so if no mode block runs, the count test below shows the
            // nothing-to-print message.
            selectedClaim_Details = new List<Claim_Details>();

            // Each checked mode replaces the list, so if more than one were checked the last block
            // would win.
            if (rbtnByClaim.IsChecked == true)
            {
                // An empty date box ends the click silently, with no message; text that does not
                // parse as a date makes Convert.ToDateTime throw instead.
                if (claimFrom.Text == null || claimFrom.Text.Length == 0 ||
                   claimTo.Text == null || claimTo.Text.Length == 0)
                {
                    return;
                }

                // Both bounds are inclusive and wrapped in date() in the filter, and rows are
                // sorted by Claim_Date in memory after GetList returns.
                selectedClaim_Details = Claim_Management.Library.DBHelper.Instance.DBFactory.GetList<Claim_Details>("Where Claim_Date >= date('" + Convert.ToDateTime(claimFrom.Text).ConvertToDbStringDateOnly() + "') and Claim_Date <= date('" + Convert.ToDateTime(claimTo.Text).ConvertToDbStringDateOnly() + "')").OrderBy(s => s.Claim_Date).ToList();
            }

            if (rbtnByBill.IsChecked == true)
            {
                if (billFrom.Text == null || billFrom.Text.Length == 0 ||
                   billTo.Text == null || billTo.Text.Length == 0)
                {
                    return;
                }

                // The bill range filters and sorts on Bill_Date.
                selectedClaim_Details = Claim_Management.Library.DBHelper.Instance.DBFactory.GetList<Claim_Details>("Where Bill_Date >= date('" + Convert.ToDateTime(billFrom.Text).ConvertToDbStringDateOnly() + "') and Bill_Date <= date('" + Convert.ToDateTime(billTo.Text).ConvertToDbStringDateOnly() + "')").OrderBy(s => s.Bill_Date).ToList();
            }

            if (rbtnByInsurer.IsChecked == true)
            {
                // With no insurer chosen the click ends silently.
                if (cmbInsurer.SelectedIndex == -1)
                {
                    return;
                }

                // Rows are not re-sorted here, so they keep the order GetList returns.
                selectedClaim_Details = Claim_Management.Library.DBHelper.Instance.DBFactory.GetList<Claim_Details>("Where Insurers_Id = " + cmbInsurer.SelectedValue).ToList();
            }

            if (selectedClaim_Details.Count > 0)
            {
                PrintLedger();
            }
            else
            {
                MessageBox.Show("Nothing to print", "Message", MessageBoxButton.OK);
            }
        }

        void PrintLedger()
        {
            UiServices.SetBusyState();

            // The preview is owned by the main window and shown modally, so PrintLedger returns
            // only after it is closed.
            var prv = new PrintPreview();
            prv.Owner = Application.Current.MainWindow;

            var datasource = new Microsoft.Reporting.WinForms.ReportDataSource();
            var datasource2 = new Microsoft.Reporting.WinForms.ReportDataSource();

            // The names ClaimDetails and Settings must match the data set names inside the report
            // definition, or the report cannot bind its rows.
            datasource.Name = "ClaimDetails";
            datasource.Value = selectedClaim_Details;
            prv.reportViewer.LocalReport.DataSources.Add(datasource);

            datasource2.Name = "Settings";
            datasource2.Value = MasterSettings;
            prv.reportViewer.LocalReport.DataSources.Add(datasource2);
            prv.reportViewer.LocalReport.ReportEmbeddedResource = "Claim_Management.Reports.rptSurveyLedger.rdlc";
            prv.reportViewer.RefreshReport();
            prv.reportViewer.RefreshReport();
            prv.ShowDialog();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}

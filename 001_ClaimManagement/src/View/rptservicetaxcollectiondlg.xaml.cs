/*
 * Reports service tax received on claims picked by claim date range, bill date range or insurer.
 * When the window loads it fills the insurer combo with name-and-address labels and reads all
 * settings rows. It also presets both date ranges to run from one year back to today, with claim
 * date as the default mode. Print runs the query for the checked mode and sorts every result by
 * Claim_Date. PrintLedger then passes the rows and settings to the embedded rptServiceTaxReceived
 * report in a modal preview, and an empty result shows a message instead.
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
    /// Interaction logic for rptservicetaxcollectiondlg.xaml
    /// </summary>
    public partial class rptServiceTaxCollectionDlg : Window
    {
        /// <summary>
        /// Each Name is rewritten at load into a name-and-address label for display in the combo.
        /// </summary>
        public List<Master_Insurers> Master_Insurers { get; set; }
        public List<Master_Settings> MasterSettings { get; set; }
        public List<Claim_Details> selectedClaim_Details { get; set; }

        public rptServiceTaxCollectionDlg()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(rptServiceTaxCollectionDlg_Loaded);
        }

        void rptServiceTaxCollectionDlg_Loaded(object sender, RoutedEventArgs e)
        {
            LoadScreen();
        }

        void LoadScreen()
        {
            UiServices.SetBusyState();

            var cnn = DBHelper.Instance.DBFactory;
            Master_Insurers = cnn.Query<Master_Insurers>("SELECT * FROM Master_Insurers order by Name").ToList();
            // Trimmed parts are joined by " - ", and null parts become empty: Name " South" with a
            // null Address becomes "South - ".
            Master_Insurers.ForEach(s => s.Name = (s.Name == null ? "" : s.Name.Trim()) + " - " + (s.Address == null ? "" : s.Address.Trim()));

            // Every settings row is kept and handed to the report's Settings source on each print.
            MasterSettings = cnn.Query<Master_Settings>("SELECT * FROM Master_Settings").ToList();
            cmbInsurer.ItemsSource = Master_Insurers;
            claimFrom.Text = DateTime.Today.AddYears(-1).ToShortDateString();
            claimTo.Text = DateTime.Today.ToShortDateString();
            billFrom.Text = DateTime.Today.AddYears(-1).ToShortDateString();
            billTo.Text = DateTime.Today.ToShortDateString();
            rbtnByClaim.IsChecked = true;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Starts empty, so a click with no mode checked ends at the nothing-to-print message.
            selectedClaim_Details = new List<Claim_Details>();

            if (rbtnByClaim.IsChecked == true)
            {
                // A blank date box returns silently; unparseable text makes Convert.ToDateTime
                // throw.
                if (claimFrom.Text == null || claimFrom.Text.Length == 0 ||
                   claimTo.Text == null || claimTo.Text.Length == 0)
                {
                    return;
                }

                // Dapper's Query runs the full SELECT with both bounds inclusive and wrapped in
                // date(); the sort happens in memory afterwards.
                selectedClaim_Details = Dapper.SqlMapper.Query<Claim_Details>(Claim_Management.Library.DBHelper.Instance.DBFactory, "select * from Claim_Details Where Claim_Date>=date('" + Convert.ToDateTime(claimFrom.Text).ConvertToDbStringDateOnly() + "') and Claim_Date<= date('" + Convert.ToDateTime(claimTo.Text).ConvertToDbStringDateOnly() + "')").OrderBy(s => s.Claim_Date).ToList();
            }

            if (rbtnByBill.IsChecked == true)
            {
                if (billFrom.Text == null || billFrom.Text.Length == 0 ||
                   billTo.Text == null || billTo.Text.Length == 0)
                {
                    return;
                }

                // The bill range is tested against Bill_Date.
                selectedClaim_Details = Dapper.SqlMapper.Query<Claim_Details>(Claim_Management.Library.DBHelper.Instance.DBFactory, "select * from Claim_Details Where Bill_Date>=date('" + Convert.ToDateTime(billFrom.Text).ConvertToDbStringDateOnly() + "') and Bill_Date<=date('" + Convert.ToDateTime(billTo.Text).ConvertToDbStringDateOnly() + "')").OrderBy(s => s.Claim_Date).ToList();
            }

            if (rbtnByInsurer.IsChecked == true)
            {
                // With no insurer chosen the click returns silently.
                if (cmbInsurer.SelectedIndex == -1)
                {
                    return;
                }

                // Insurer rows are also ordered by Claim_Date, so all three modes print in claim
                // date order.
                selectedClaim_Details = Claim_Management.Library.DBHelper.Instance.DBFactory.GetList<Claim_Details>("Where Insurers_Id=" + cmbInsurer.SelectedValue).OrderBy(s => s.Claim_Date).ToList();
            }

            // Only a non-empty list reaches the report.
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

            // The preview is owned by the main window and shown modally, so this method returns
            // only after it closes.
            var prv = new PrintPreview();
            prv.Owner = Application.Current.MainWindow;

            var datasource = new Microsoft.Reporting.WinForms.ReportDataSource();
            var datasource2 = new Microsoft.Reporting.WinForms.ReportDataSource();

            // ClaimDetails and Settings must match the data set names in the report definition for
            // the rows to bind.
            datasource.Name = "ClaimDetails";
            datasource.Value = selectedClaim_Details;
            prv.reportViewer.LocalReport.DataSources.Add(datasource);

            datasource2.Name = "Settings";
            datasource2.Value = MasterSettings;
            prv.reportViewer.LocalReport.DataSources.Add(datasource2);
            // The definition is read from a resource compiled into the assembly, not from disk.
            prv.reportViewer.LocalReport.ReportEmbeddedResource = "Claim_Management.Reports.rptServiceTaxReceived.rdlc";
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

/*
 * Looks up one claim by its reference number and turns it into the survey report, either as a
 * preview dialog or as PDF bytes. LoadClaim reads the claim, its valuation lines, its insurer and
 * the settings through Dapper into this window's public properties. BuildReport then reads those
 * properties, works out the grand total and attaches five named data sources plus the SurveyReport
 * definition to a LocalReport. LoadClaim must run before BuildReport, since BuildReport
 * dereferences the loaded claim. ShowReport and RenderPdf both enforce this by building only when
 * a claim was found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Claim_Management.Library;
using Dapper;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Reporting.WinForms;
using NLog;
using ClaimManagementLib.Model;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;


namespace Claim_Management.View                                 
{
    public partial class RptSurveyDetailsPrintDlg : Window                                      
    {
        public RptSurveyDetailsPrintDlg()                                                                               
        {
            InitializeComponent();                                                                                      
        }

        /// <summary>
        /// The properties from here down are shared state: LoadClaim overwrites them for each
        /// reference, and BuildReport fills their nulls and alters the claim object in memory only.
        /// </summary>
        public Master_Insurers master_Insurer { get; set; }

        public Master_Settings MasterSettings { get; set; }

        public Claim_Details selectedClaim_Details { get; set; }

        public List<Valuation_Particulars> ValuationParticularsColl { get; set; }

        public List<Valuation_Details> ValuationDetailsColl { get; set; }

        public List<Valuation_Labours> ValuationLaboursColl { get; set; }

        private void btnPrint_Click(object sender, RoutedEventArgs e)                                                   
        {
            UiServices.SetBusyState();                                                
            selectedClaim_Details = new Claim_Details();

            // A blank or whitespace-only reference does nothing, so the busy state is already set
            // but no query runs.
            if (TxtRefNo.Text == null || TxtRefNo.Text.Trim().Length == 0)
            {
                return;
            }

            ShowReport(TxtRefNo.Text);
        }

        /// <summary>
        /// Shows the report of the claim with exactly this reference; nothing when there is none.
        /// The survey page's Print uses it too.
        /// </summary>
        public void ShowReport(string refNo)
        {
            // The preview opens only when a claim with that exact reference exists; otherwise the
            // call returns silently.
            if (LoadClaim(refNo))
            {
                PrintReport();
            }
        }

        /// <summary>
        /// The report of the claim with exactly this reference as a PDF, for the survey page's
        /// e-mail; null when there is no such claim.
        /// </summary>
        public byte[] RenderPdf(string refNo)
        {
            if (!LoadClaim(refNo))
            {
                return null;
            }
            // The LocalReport is standalone and not tied to a viewer, so Render("PDF") produces
            // the whole report as one byte array without showing any window.
            var report = new LocalReport();
            BuildReport(report);
            return report.Render("PDF");
        }

        /// <summary>
        /// Reads the claim with exactly this reference, its lines and the settings. Returns false
        /// when no claim has the reference.
        /// </summary>
        private bool LoadClaim(string refNo)
        {
            // GetList with an anonymous object filters on the ref_no column; FirstOrDefault gives
            // null when nothing matches, and if several rows share the reference only the first
            // returned is used.
            var connection = DBHelper.Instance.DBFactory;


            //Collect Claim Details
            selectedClaim_Details = connection.GetList<Claim_Details>(new { ref_no = refNo }).FirstOrDefault();

            // The parts, labour and particulars are loaded only when the claim has an insurer;
            // otherwise they are emptied here and given as empty lists in BuildReport.
            master_Insurer = null;
            // All four are cleared because the same window can print several references in turn;
            // without this, a claim with no insurer would carry the previous claim's lines and
            // insurer into its report.
            ValuationParticularsColl = null;
            ValuationLaboursColl = null;
            ValuationDetailsColl = null;
            if (selectedClaim_Details != null)                                                                              
            {
                if (selectedClaim_Details.Insurers_Id.HasValue)                                                             
                {
                    master_Insurer = connection.GetList<Master_Insurers>("Where ID = " + selectedClaim_Details.Insurers_Id).FirstOrDefault();
                    ValuationParticularsColl = connection.Query<Valuation_Particulars>("select * from Valuation_Particulars Where ref_no = @RefNo", new { RefNo = selectedClaim_Details.ref_no.Trim() }).ToList();
                    ValuationLaboursColl = connection.Query<Valuation_Labours>("select * from Valuation_Labours Where ref_no = @RefNo", new { RefNo = selectedClaim_Details.ref_no }).ToList();
                    ValuationDetailsColl = connection.Query<Valuation_Details>("select * from Valuation_Details Where ref_no = @RefNo", new { RefNo = selectedClaim_Details.ref_no }).ToList();
                }
            }

            // Settings are read even when no claim matches, and only the first row is used; an
            // empty table leaves MasterSettings null.
            MasterSettings = connection.Query<Master_Settings>("SELECT * FROM Master_Settings").FirstOrDefault();

            // The result depends only on the claim row; a claim without an insurer still counts as
            // found and prints with empty line lists.
            return selectedClaim_Details != null;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)                                                    
        {
            Close();                                                                                                    
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)                                                  
        {
            var dlg = new Search();                                                                                     
            dlg.Owner = Application.Current.MainWindow;                                                                    
            dlg.ShowDialog();                                                                                           

            // Only a non-empty selection from the modal search replaces the typed reference and
            // moves focus to Print; cancelling leaves the box unchanged.
            if (dlg.SelectedRef != null && dlg.SelectedRef.Length > 0)
            {
                TxtRefNo.Text = dlg.SelectedRef;
                btnPrint.Focus();
            }
        }

        private void PrintReport()                                                                                      
        {
            UiServices.SetBusyState();                                                
            // The preview's embedded viewer receives the data sources first, and RefreshReport
            // then renders it; ShowDialog blocks until the preview closes.
            var dlg = new PrintPreview
            {
                Owner = Application.Current.MainWindow
            };

                                                          
            BuildReport(dlg.reportViewer.LocalReport);

            dlg.reportViewer.RefreshReport();                                                                              
            dlg.ShowDialog();                                                                                               
        }

        /// <summary>
        /// Gives the report the loaded claim's data sources and the SurveyReport definition.
        /// </summary>
        private void BuildReport(LocalReport report)
        {
            var ClaimDetailsSet = new ReportDataSource();
            var ValuationParticularsSet = new ReportDataSource();
            var ValuationDetailsSet = new ReportDataSource();
            var ValuationLaboursSet = new ReportDataSource();
            var Settings = new ReportDataSource();


            //Sum all recommended amounts and labour
            if (selectedClaim_Details.Less_Initial_Excess.HasValue == false)
                selectedClaim_Details.Less_Initial_Excess = 0;

            // The total adds the three recommended amounts and the nil-depreciation amount of
            // every detail row, plus every labour row's recommended amount, then subtracts the
            // excess, skipping nulls. Example: detail rows (100 recommended, 20 nil-depreciation)
            // and (50 recommended), labour 30, excess 25 give 100+20+50+30-25 = 175. Without
            // detail rows the total stays 0.
            decimal GrandTotal = 0;
            // The labour list is only touched inside this branch, which holds because LoadClaim
            // always sets the labour and detail lists together.
            if(ValuationDetailsColl !=null)
            GrandTotal = ValuationDetailsColl.Where(s => s.Recommented1_Amount.HasValue).Sum(s => s.Recommented1_Amount.Value)+
                    ValuationDetailsColl.Where(s => s.Recommented2_Amount.HasValue).Sum(s => s.Recommented2_Amount.Value)+
                    ValuationDetailsColl.Where(s => s.Recommented3_Amount.HasValue).Sum(s => s.Recommented3_Amount.Value)+
                    ValuationDetailsColl.Where(s => s.Nil_Deprn_Amount.HasValue).Sum(s => s.Nil_Deprn_Amount.Value)+
                ValuationLaboursColl.Where(s => s.Recommended_Amount.HasValue).Sum(s => s.Recommended_Amount.Value) -
                selectedClaim_Details.Less_Initial_Excess.Value;
            else
            { ValuationDetailsColl = new List<Valuation_Details>(); }

            // Null lists become empty ones so every data source gets a collection and the report
            // shows empty tables instead of missing data.
            if (ValuationParticularsColl == null)
                ValuationParticularsColl = new List<Valuation_Particulars>();
            if (ValuationDetailsColl == null)
                ValuationDetailsColl = new List<Valuation_Details>();
            if (ValuationLaboursColl == null)
                ValuationLaboursColl = new List<Valuation_Labours>();

            // The insurer's name and address are copied onto the claim row because the report gets
            // no insurer data source of its own.
            if (master_Insurer != null)                                                                                         
            {
                selectedClaim_Details.InsurersName = master_Insurer.Name;
                selectedClaim_Details.InsurersAddress = master_Insurer.Address;

            }

            // Salvage defaults to 0, like the excess above, so the report sees a number rather
            // than a missing value.
            if (selectedClaim_Details.Salvage == null)                                                                      
            { selectedClaim_Details.Salvage = 0; }                                                                          
            
            // The amount in words is taken from the computed total, so it matches the sum above
            // rather than any stored figure.
            selectedClaim_Details.RSinWords = Number2WordUtility.AmountToWords(GrandTotal);                               

            // Each data source name must match a dataset name in SurveyReport.rdlc, or the report
            // will not find its data.
            ClaimDetailsSet.Name = "ClaimDetails";                                                                               
            // A ReportDataSource takes a collection, so the single claim is wrapped in a one-item
            // list.
            ClaimDetailsSet.Value = new List<Claim_Details> {selectedClaim_Details};                                                
            report.DataSources.Add(ClaimDetailsSet);                                                         

            ValuationParticularsSet.Name = "ValuationParticulars";
            ValuationParticularsSet.Value = ValuationParticularsColl;
            report.DataSources.Add(ValuationParticularsSet);

            ValuationDetailsSet.Name = "ValuationDetails";
            ValuationDetailsSet.Value = ValuationDetailsColl;
            report.DataSources.Add(ValuationDetailsSet);

            ValuationLaboursSet.Name = "ValuationLabours";
            ValuationLaboursSet.Value = ValuationLaboursColl;
            report.DataSources.Add(ValuationLaboursSet);



            //Get the settings
            Settings.Name = "Settings";                                                                                     
            // Settings is likewise a one-item list; it holds null when LoadClaim found no settings
            // row.
            Settings.Value = new List<Master_Settings>() {MasterSettings};                                                       
                                                
            report.DataSources.Add(Settings);                                                        

            // A SurveyReport.rdlc in the Reports folder beside the executable takes precedence
            // over the copy embedded in the assembly.
            if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports\\SurveyReport.rdlc"))
            {
                using (Stream file = File.OpenRead(System.Windows.Forms.Application.StartupPath + "\\Reports\\SurveyReport.rdlc"))
                    report.LoadReportDefinition(file);
            }
            else
            {
                var assembly = Assembly.GetExecutingAssembly();                                                             
                // The embedded fallback is found by its manifest resource name;
                // GetManifestResourceStream returns null when no resource has that name.
                var stream = assembly.GetManifestResourceStream                                                             
                    ("Claim_Management.Reports.SurveyReport.rdlc");
                report.LoadReportDefinition(stream);                                                  
            }
        }
    }
}

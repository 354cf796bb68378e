/*
 * Covers three kinds of check. A table of amounts is turned into words. A date-range query runs on
 * a TestDatabase. Each embedded report definition is rendered to PDF from rows built in memory.
 * Source pairs a dataset name with a list of rows, and Render attaches these to a LocalReport, so
 * the names passed must be the dataset names inside each .rdlc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Claim_Management.Library;
using ClaimManagementLib.Model;
using Dapper;
using Microsoft.Reporting.WinForms;
using Xunit;

namespace ClaimManagement.Tests
{
    /// <summary>
    /// The Reports menu: the amount in words, the date ranges of the ledger and service tax
    /// dialogs, and the embedded report definitions against the data the dialogs hand them.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// Amounts arrive as double because attribute arguments cannot be decimal, and they are
        /// cast before the call. Grouping is Indian: a lakh is 100000 and a crore 10000000. So
        /// 1234567890.05 reads as 123 crore, 45 lakh, 67 thousand and 890, then "and Five Paise". A
        /// fraction with a zero whole part still says Zero, and a negative amount gets a Minus
        /// prefix.
        /// </summary>
        [Theory]
        [InlineData(0, "Rupees Zero Only")]
        [InlineData(0.5, "Rupees Zero and Fifty Paise Only")]
        [InlineData(15, "Rupees Fifteen Only")]
        [InlineData(999, "Rupees Nine Hundred Ninety Nine Only")]
        [InlineData(1000, "Rupees One Thousand Only")]
        [InlineData(99999.99, "Rupees Ninety Nine Thousand Nine Hundred Ninety Nine and Ninety Nine Paise Only")]
        [InlineData(100000, "Rupees One Lakh Only")]
        [InlineData(123456.78, "Rupees One Lakh Twenty Three Thousand Four Hundred Fifty Six and Seventy Eight Paise Only")]
        [InlineData(10000000, "Rupees One Crore Only")]
        [InlineData(1234567890.05, "Rupees One Hundred Twenty Three Crore Forty Five Lakh Sixty Seven Thousand Eight Hundred Ninety and Five Paise Only")]
        [InlineData(-250, "Minus Rupees Two Hundred Fifty Only")]
        public void AmountToWordsUsesIndianNumbering(double amount, string words)
        {
            Assert.Equal(words, Number2WordUtility.AmountToWords((decimal)amount));
        }

        [Fact]
        public void LedgerDateRangeIncludesBothEnds()
        {
            using (new TestDatabase())
            {
                var connection = DBHelper.Instance.DBFactory;
                // Four claims straddle March 2024: the leap day before it, its first day, its last
                // day and the day after.
                connection.Insert(new Claim_Details { ref_no = "FEB", Claim_Date = new DateTime(2024, 2, 29) });
                connection.Insert(new Claim_Details { ref_no = "FIRST", Claim_Date = new DateTime(2024, 3, 1) });
                connection.Insert(new Claim_Details { ref_no = "LAST", Claim_Date = new DateTime(2024, 3, 31) });
                connection.Insert(new Claim_Details { ref_no = "APR", Claim_Date = new DateTime(2024, 4, 1) });
                DateTime from = new DateTime(2024, 3, 1), to = new DateTime(2024, 3, 31);

                // The condition of RptSurveyLedger's claim date range.
                var listed = connection.GetList<Claim_Details>("Where Claim_Date >= date('" + from.ConvertToDbStringDateOnly() + "') and Claim_Date <= date('" + to.ConvertToDbStringDateOnly() + "')").OrderBy(s => s.Claim_Date).Select(s => s.ref_no);

                // Only the two ends remain, so the range keeps both bounds inclusive and drops the
                // neighbours on each side. The OrderBy above makes the check independent of the
                // query's row order.
                Assert.Equal(new[] { "FIRST", "LAST" }, listed);
            }
        }

        [Fact]
        public void EachReportTakesTheDataSourcesOfItsDialog()
        {
            // One claim and one settings row serve all four renders. SurveyReport alone also takes
            // the three valuation lists, matching what its dialog supplies.
            var claim = new Claim_Details { ref_no = "R1", Claim_Date = DateTime.Today, Bill_No = 1, Valuation_Fee = 1000, RSinWords = "Rupees One Thousand Only" };
            var settings = new List<Master_Settings> { new Master_Settings { Name = "Firm", STC_No = "STC1" } };

            Render("SurveyReport", Source("ClaimDetails", new List<Claim_Details> { claim }),
                Source("ValuationParticulars", new List<Valuation_Particulars> { new Valuation_Particulars { Head = "Vehicle", Particular = "MH 12 AB 1234" } }),
                Source("ValuationDetails", new List<Valuation_Details> { new Valuation_Details { Details = "Bumper", Recommented3_Amount = 300 } }),
                Source("ValuationLabours", new List<Valuation_Labours> { new Valuation_Labours { Details = "Painting", Recommended_Amount = 500 } }),
                Source("Settings", settings));
            Render("Billing", Source("ClaimDetails", new List<Claim_Details> { claim }), Source("Settings", settings));
            Render("rptSurveyLedger", Source("ClaimDetails", new List<Claim_Details> { claim }), Source("Settings", settings));
            Render("rptServiceTaxReceived", Source("ClaimDetails", new List<Claim_Details> { claim }), Source("Settings", settings));
        }

        private static ReportDataSource Source(string name, object rows)
        {
            // Name must equal a DataSet name in the report definition, and Value is the list whose
            // properties the report fields bind to.
            return new ReportDataSource { Name = name, Value = rows };
        }

        /// <summary>
        /// Loads the definition embedded in the program and renders it with the data sources; the
        /// viewer throws when a data source is not a DataSet of it or a field is not on the rows.
        /// </summary>
        private static void Render(string report, params ReportDataSource[] sources)
        {
            var localReport = new LocalReport();
            // The resource name joins the Claim_Management.Reports prefix, the report argument and
            // the .rdlc extension, so the argument must match the embedded file name exactly,
            // including case.
            localReport.LoadReportDefinition(typeof(DBHelper).Assembly.GetManifestResourceStream("Claim_Management.Reports." + report + ".rdlc"));
            foreach (var source in sources)
            {
                localReport.DataSources.Add(source);
            }
            // Rendering to PDF forces every data source to bind. Only a non-empty byte array is
            // checked, not the page content.
            Assert.NotEmpty(localReport.Render("PDF"));
        }
    }
}

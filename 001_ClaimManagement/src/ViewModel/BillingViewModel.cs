/*
 * Backs the billing screen: it picks claims to bill, fills in billing defaults, keeps a running
 * total and stores the bill under the next bill number. loadDefaultData must run first, since it
 * reads the settings row that loadClaimDetails then uses for tax and photo rates. loadClaimDetails
 * swaps in the selected claim, and RefreshTotals recomputes the derived fees and Totals after
 * edits. Save either updates an already billed claim or gives it a new number from the settings
 * counter inside a transaction.
 */
namespace Claim_Management.ViewModel {
    using System;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using Dapper;
    using GalaSoft.MvvmLight;
    using ClaimManagementLib.Model;
    using Claim_Management.Library;

    public class BillingViewModel : ViewModelBase {

        #region Private Fields

        private ObservableCollection<string> _ref_NoColl;
        private string _ref_No;
        private Claim_Details _claimDetails;
        private Master_Settings _settings;
        private Master_Insurers _MasterInsurers;
        /// <summary>
        /// Sum of the claim's five fee fields, rebuilt by RefreshTotals rather than stored with the
        /// claim.
        /// </summary>
        private decimal _totals;
        #endregion

        #region Public Constructors

        public BillingViewModel() {
        }

        #endregion

        #region Public Properties
        public ObservableCollection<String> Ref_NoColl {
            get { return _ref_NoColl; }
            set {
                if (_ref_NoColl != value) {
                    _ref_NoColl = value;
                    RaisePropertyChanged("Ref_NoColl");
                }
            }
        }

        public string SelectedRef_No {
            get {
                return _ref_No;
            }

            set {
                if (_ref_No != value) {
                    _ref_No = value;
                    RaisePropertyChanged("SelectedRef_No");
                }
            }
        }

        public Claim_Details ClaimDetails {
            get { return _claimDetails; }
            set {
                if (_claimDetails != value) {
                    _claimDetails = value;
                    RaisePropertyChanged("ClaimDetails");
                }
            }
        }

        public Master_Settings Settings {
            get { return _settings; }
            set {
                if (_settings != value) {
                    _settings = value;
                    RaisePropertyChanged("Settings");
                }
            }
        }

        public Master_Insurers MasterInsurers {
            get { return _MasterInsurers; }
            set {
                if (_MasterInsurers != value) {
                    _MasterInsurers = value;
                    RaisePropertyChanged("MasterInsurers");
                }
            }
        }

        public decimal Totals {
            get { return _totals; }
            set {
                if (_totals != value) {
                    _totals = value;
                    RaisePropertyChanged("Totals");
                }
            }
        }
    #endregion

        #region Public Methods

        public void loadDefaultData() {
            var conn = DBHelper.Instance.DBFactory;
            Ref_NoColl = new ObservableCollection<string>();

            // Lists up to ten refs, newest unbilled claims first; if fewer than ten are unbilled,
            // the newest claims of any bill state fill the rest, e.g. 4 unbilled add 6 more.
            var refnoTop10 = DBHelper.Instance.DBFactory.Query<string>("select ref_no from Claim_Details where  Bill_No = 0 order by Claim_Date desc limit 10").AsList();
            if(refnoTop10.Count() < 10) {
                refnoTop10.AddRange(conn.GetList<Claim_Details>().OrderByDescending(s => s.Claim_Date).Select(s => s.ref_no).Take(10-refnoTop10.Count));
            }
            Ref_NoColl = new ObservableCollection<string>(refnoTop10);

            Settings = conn.GetList<Master_Settings>().FirstOrDefault();

            //Initializing
            ClaimDetails = new Claim_Details(){
                Photo_Count =0,
                Photo_Fee = 0,
                Photo_Rate = 0,
                Conveyance_Fee = 0,
                Conveyance_Rate = 0,
            };
            // Shows the next bill number before saving: a stored Bill_No of 41 gives 42. A missing
            // settings row or a null Bill_No throws here.
            ClaimDetails.Bill_No = (int)Settings.Bill_No + 1;
            ClaimDetails.Bill_Date = DateTime.Today;
            RaisePropertyChanged("ClaimDetails");
        }
        
        public bool loadClaimDetails(string refNo) {
            if(refNo == null || refNo.Length == 0)
                return false;

            // Loads every claim and matches the ref in memory, ignoring surrounding spaces and
            // case, so " ab12 " finds "AB12".
            ClaimDetails = DBHelper.Instance.DBFactory.GetList<Claim_Details>().Where(s=>s.ref_no.Trim().ToUpper() == refNo.Trim().ToUpper()).FirstOrDefault();

            // Only an unbilled claim (Bill_No null or 0) gets fresh defaults; a billed claim is
            // shown as stored. Settings must already be loaded by loadDefaultData. Without an
            // insurer id, MasterInsurers keeps its earlier value.
            if (ClaimDetails!=null && (ClaimDetails.Bill_No == null || ClaimDetails.Bill_No ==0)) {
                if (ClaimDetails.Insurers_Id != null) {
                    MasterInsurers = DBHelper.Instance.DBFactory.Query<Master_Insurers>("Select * from Master_Insurers where ID=@Id", new { Id = ClaimDetails.Insurers_Id }).FirstOrDefault();
                }
                ClaimDetails.Tax_Rate = Settings.Service_Tax;
                ClaimDetails.Bill_Date = DateTime.Today;
                ClaimDetails.Photo_Count = 0;
                ClaimDetails.Photo_Rate = Settings.Photo_Charge;
            }
            RefreshTotals();
            RaisePropertyChanged("ClaimDetails");
            // Returns false only when no claim matched; ClaimDetails is then null and the view is
            // still told of the change.
            if (ClaimDetails == null) return false;
            return true;
        }

        public void RefreshTotals(){
            try {
                if(ClaimDetails != null) {
                    if(ClaimDetails.Tax_Rate != null && ClaimDetails.Tax_Rate >0) {
                        // Tax applies to the valuation fee only, rounded to 2 places: fee 1500 at
                        // 18% gives 270.00. A null valuation fee counts as zero.
                        ClaimDetails.Service_Tax_Fee = Math.Round((ClaimDetails.Valuation_Fee ?? 0) * (decimal)ClaimDetails.Tax_Rate / 100, 2);
                    }
                    // Photo fee is count times rate, e.g. 10 photos at 20 gives 200; if either is
                    // null the fee keeps its current value.
                    if(ClaimDetails.Photo_Rate != null) {
                        if(ClaimDetails.Photo_Count != null) {
                            ClaimDetails.Photo_Fee = ClaimDetails.Photo_Count * ClaimDetails.Photo_Rate;
                        }
                    }

                    // Rebuilds the total from zero, with null fees counting as zero: valuation
                    // 1500, tax 270, DA 500, conveyance 0 and photos 200 give 2470.
                    Totals = 0;
                    Totals += ClaimDetails.Valuation_Fee == null ? 0 : (decimal)ClaimDetails.Valuation_Fee;
                    Totals += ClaimDetails.DA_Fee == null ? 0 : (decimal)ClaimDetails.DA_Fee;
                    Totals += ClaimDetails.Conveyance_Fee == null ? 0 : (decimal)ClaimDetails.Conveyance_Fee;
                    Totals += ClaimDetails.Photo_Fee == null ? 0 : (decimal)ClaimDetails.Photo_Fee;
                    Totals += ClaimDetails.Service_Tax_Fee == null ? 0 : (decimal)ClaimDetails.Service_Tax_Fee;
                    // ClaimDetails is still the same object, so its change is raised by hand to
                    // refresh bindings on the recomputed fees.
                    RaisePropertyChanged("ClaimDetails");
                }
            }catch (Exception ){
            }
        }

        public void Save() {
            // As an IDbConnection, so Update is SimpleCRUD's and not SQLiteConnection's event.
            IDbConnection conn = DBHelper.Instance.DBFactory;
            // A claim with a bill number above zero is already billed and is just updated, leaving
            // the counter alone.
            if(ClaimDetails.Bill_No != null && ClaimDetails.Bill_No >0) {
                conn.Update(ClaimDetails);
                return;
            }
            
            using(var transaction = conn.BeginTransaction()) {
                try {
                    // The settings row is read again inside the transaction, so the number builds
                    // on the stored counter and not on the copy loaded earlier: with 41 stored,
                    // the claim gets 42 and the counter is set to 42.
                    Settings = conn.GetList<Master_Settings>().FirstOrDefault();
                    ClaimDetails.Bill_No = Settings.Bill_No + 1;
                    Settings.Bill_No = ClaimDetails.Bill_No;
                    conn.Update(ClaimDetails);
                    conn.Update(Settings);
                    transaction.Commit();
                }
                catch(Exception ) {
                    // On any failure the transaction is rolled back and the exception is passed on
                    // to the caller.
                    transaction.Rollback();
                    throw;
                }
            }
        }

        #endregion

    }
}

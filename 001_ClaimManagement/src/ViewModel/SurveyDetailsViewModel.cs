/*
 * Backs a claim survey screen: it holds one Claim_Details header with four child lists
 * (particulars, details, labours, photos) plus lookup lists, and moves them between the screen and
 * a SQLite database through Dapper and SimpleCRUD calls on DBHelper.Instance.DBFactory. The
 * constructor blanks the screen through clearScreen, loadDefaultData fills the lookup lists, and
 * LoadRefNo pulls one stored survey with its child rows. The Mode string picks SaveSurvey's path:
 * "New" inserts the header and every child row, any other value updates the header and replaces
 * each child table's rows for that reference. A save writes the reference held in Ref_No, and
 * DeleteSurvey also finds its claim by Ref_No.
 */
using Claim_Management.Library;
using Claim_Management.View;
using ClaimManagementLib.Model;
using Dapper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows;

namespace Claim_Management.ViewModel
{
    /// <summary>
    /// Each setter below raises PropertyChanged only when the new value differs from the old. For
    /// collections that is a reference test, so adding or removing items relies on the collection's
    /// own events, and only a new instance raises the property.
    /// </summary>
    public class SurveyDetailsViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region Variables
        private string _ref_No;
        private ObservableCollection<string> _ref_NoColl;
        private string _copy_To_Ref_No;
        private ObservableCollection<string> _Master_Modal;
        private ObservableCollection<Master_Insurers> _insurers;
        private Claim_Details _claimDetails;
        private ObservableCollection<Valuation_Particulars> _valuation_Particulars;
        private ObservableCollection<Valuation_Details> _valuationDetails;
        private ObservableCollection<Valuation_Labours> _valuationLabours;
        private ObservableCollection<Valuation_Photo> _valuationPhotoColl;
        private ObservableCollection<Master_ClaimType> _claimTypeColl;
        private Master_ClaimType _selectedClaimType;
        private Master_Settings _masterSettings;

        public SurveyDetailsViewModel()
        {
            clearScreen();            
        }
        #endregion

        #region Properties

        /// <summary>
        /// Set to "New" by clearScreen and CopySurvey. SaveSurvey inserts only when it equals "New"
        /// exactly; any other value takes the update path.
        /// </summary>
        public string Mode { get; set; }
        public string OldRefNo { get; set; }
        /// <summary>
        /// SaveSurvey copies this into ClaimDetails.ref_no before writing, and
        /// refreshValuationParticular stamps it on rebuilt rows, so it must hold the intended
        /// reference at save time. clearScreen and LoadRefNo leave it unchanged.
        /// </summary>
        public string Ref_No
        {
            get { return _ref_No; }
            set
            {
                if (_ref_No != value)
                {
                    _ref_No = value;
                    RaisePropertyChanged("Ref_No");
                }
            }
        }
        public ObservableCollection<string> Ref_NoColl
        {
            get { return _ref_NoColl; }
            set
            {
                if (_ref_NoColl != value)
                {
                    _ref_NoColl = value;
                    RaisePropertyChanged("Ref_NoColl");
                }
            }
        }

        public string Copy_To_Ref_No
        {
            get { return _copy_To_Ref_No; }
            set
            {
                if (_copy_To_Ref_No != value)
                {
                    _copy_To_Ref_No = value;
                    RaisePropertyChanged("Copy_To_Ref_No");
                }
            }
        }
        public ObservableCollection<string> Master_ModalColl
        {
            get { return _Master_Modal; }
            set
            {
                if (_Master_Modal != value)
                {
                    _Master_Modal = value;
                    RaisePropertyChanged("Master_ModalColl");
                }
            }
        }
        public ObservableCollection<Master_Insurers> Insurers_Masters
        {
            get { return _insurers; }
            set
            {
                if (_insurers != value)
                {
                    _insurers = value;
                    RaisePropertyChanged("Insurers_Masters");
                }
            }
        }

        public Claim_Details ClaimDetails
        {
            get { return _claimDetails; }
            set
            {
                if (_claimDetails != value)
                {
                    _claimDetails = value;
                    RaisePropertyChanged("ClaimDetails");
                }
            }
        }

        public ObservableCollection<Valuation_Particulars> ValuationParticularsColl
        {
            get { return _valuation_Particulars; }
            set
            {
                if (_valuation_Particulars != value)
                {
                    _valuation_Particulars = value;
                    RaisePropertyChanged("ValuationParticularsColl");
                }
            }
        }
        public ObservableCollection<Valuation_Details> ValuationDetailsColl
        {
            get { return _valuationDetails; }
            set
            {
                if (_valuationDetails != value)
                {
                    _valuationDetails = value;
                    RaisePropertyChanged("ValuationDetailsColl");
                }
            }
        }
        public ObservableCollection<Valuation_Labours> ValuationLaboursColl
        {
            get { return _valuationLabours; }
            set
            {
                if (_valuationLabours != value)
                {
                    _valuationLabours = value;
                    RaisePropertyChanged("ValuationLaboursColl");
                }
            }
        }

        public ObservableCollection<Valuation_Photo> ValuationPhotoColl
        {
            get { return _valuationPhotoColl; }
            set
            {
                if (_valuationPhotoColl != value)
                {
                    _valuationPhotoColl = value;
                    RaisePropertyChanged("ValuationPhotoColl");
                }
            }
        }

        public ObservableCollection<Master_ClaimType> ClaimTypeColl
        {
            get { return _claimTypeColl; }
            set
            {
                if (_claimTypeColl != value)
                {
                    _claimTypeColl = value;
                    RaisePropertyChanged("ClaimTypeColl");
                }
            }
        }
        public Master_ClaimType SelectedClaimType
        {
            get { return _selectedClaimType; }
            set
            {
                if (_selectedClaimType != value)
                {
                    _selectedClaimType = value;
                    RaisePropertyChanged("SelectedClaimType");
                }
            }
        }

        public Master_Settings MasterSettings
        {
            get { return _masterSettings; }
            set
            {
                if (_masterSettings != value)
                {
                    _masterSettings = value;
                    RaisePropertyChanged("MasterSettings");
                }
            }
        }
       
        #endregion

        #region Methods

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal in the where
        /// clauses below; for example it's becomes it''s. A null value is returned as null.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void loadDefaultData()
        {
            UiServices.SetBusyState();
            var conn = DBHelper.Instance.DBFactory;

            // Insurers are sorted by Name in SQL; claim types are limited to rows with Enabled =
            // 1.
            Insurers_Masters = new ObservableCollection<Master_Insurers>((conn.Query<Master_Insurers>("SELECT * FROM Master_Insurers order by Name")).ToArray());
            RaisePropertyChanged("Insurers_Masters");

            ClaimTypeColl = new ObservableCollection<Master_ClaimType>(conn.GetList<Master_ClaimType>("Where Enabled =1").ToList());
            RaisePropertyChanged("ClaimTypeColl");
            // clearScreen always sets ClaimDetails.ClaimType, so this default is taken only when
            // LoadRefNo left ClaimDetails null or loaded a claim whose ClaimType is null. With no
            // enabled claim types SelectedClaimType becomes null, and refreshValuationParticular
            // then does nothing.
            if (ClaimDetails == null || !ClaimDetails.ClaimType.HasValue)
            { SelectedClaimType = ClaimTypeColl.FirstOrDefault(); }

            // Only the names are kept, sorted in memory; names that SaveSurvey adds later are
            // appended at the end until the next load.
            Master_ModalColl = new ObservableCollection<string>(conn.GetList<Master_Modal>().OrderBy(s => s.Name).Select(x => x.Name));
            RaisePropertyChanged("Master_ModalColl");

            Ref_NoColl = new ObservableCollection<string>();
            // Only the ten claims with the latest Claim_Date are offered, newest first;
            // IsRefNoExists looks through the whole table.
            List<string> Ref_No_Coll = conn.Query<string>("select ref_no from Claim_Details order by Claim_Date desc limit 10").ToList();
            Ref_NoColl = new ObservableCollection<string>(Ref_No_Coll);
            RaisePropertyChanged("Ref_NoColl");

            RaisePropertyChanged("ClaimDetails");
            // Takes the first settings row; an empty table leaves MasterSettings null.
            MasterSettings = conn.Query<Master_Settings>("select * from Master_Settings").FirstOrDefault();
        }

        /// <summary>
        /// True when at least one claim row has this reference in SQL. Unlike LoadRefNo, the value
        /// is not trimmed or upper-cased first, so " AB1" and "AB1" are searched as different text.
        /// </summary>
        public bool IsRefNoExists(string selectedRefNo)
        {
            var conn = DBHelper.Instance.DBFactory;
            return conn.GetList<Claim_Details>("Where ref_no= '" + SqlQuote(selectedRefNo) + "'").Select(s => s.ref_no).Count() > 0;
        }

        /// <summary>
        /// Rebuilds the particulars list from the Master_Claim_Particulars template of the selected
        /// claim type, keeping text already typed where an old row matches.
        /// </summary>
        public void refreshValuationParticular()
        {
            if (SelectedClaimType == null) return;

            // The old rows are copied out first because the same bound collection is cleared and
            // refilled; without the copy there would be nothing left to match against.
            List<Valuation_Particulars> oldParticulars = new List<Valuation_Particulars>();
            oldParticulars.AddRange(ValuationParticularsColl.ToArray());

            ValuationParticularsColl.Clear();

            // Template rows come in Display_Order. Old rows that match no template row are dropped
            // with their text, and template rows with no match get a null Particular.
            foreach (var item in DBHelper.Instance.DBFactory.GetList<Master_Claim_Particulars>("where AssessmentType_ID="+SelectedClaimType.ID.ToString()).OrderBy(s => s.Display_Order).ToList())
            {
                // A row with the same Subhead wins over one that only shares the Head, so a
                // heading row does not blank the lines under it. Otherwise the first match wins:
                // if two old rows share a Head, the text from the earlier one is carried over.
                string particular = oldParticulars.Where(s => ((s.Subhead == item.Subhead && s.Subhead != null) || (s.Head == item.head && s.Head != null))).OrderBy(s => s.Subhead == item.Subhead ? 0 : 1).Select(s => s.Particular).FirstOrDefault();
 
                // The reference comes from Ref_No; head, subhead, order and heading flag come from
                // the template row.
                ValuationParticularsColl.Add(new Valuation_Particulars
                {
                    ref_no = Ref_No,
                    Head = item.head,
                    Subhead = item.Subhead,
                    Particular = particular,
                    Display_Order = item.Display_Order,
                    Is_Heading = item.Is_Heading
                });
                            }

        }
        /// <summary>
        /// The claim is matched by reference ignoring case and surrounding spaces. The child tables
        /// are queried with the found claim's stored reference, or the reference as given when
        /// none is found.
        /// </summary>
        public void LoadRefNo(string refNo)
        {
            var conn = DBHelper.Instance.DBFactory;

            // All claims are read and filtered in memory; for example " ab-12 " finds a stored
            // "AB-12". A null refNo, or a stored null ref_no met before a match, throws a
            // NullReferenceException. When stored references differ only in case or spaces, the
            // first one returned wins.
            ClaimDetails = conn.GetList<Claim_Details>().ToList().Where(s => s.ref_no.Trim().ToUpper() == refNo.Trim().ToUpper()).FirstOrDefault();
            if (ClaimDetails != null)
                refNo = ClaimDetails.ref_no;

            // Particulars come back in Display_Order, details and labours by LastUpdate, and
            // photos in query order. Mode and Ref_No are not set here, so a later save inserts or
            // updates according to whatever Mode already holds.
            ValuationParticularsColl = new ObservableCollection<Valuation_Particulars>(conn.GetList<Valuation_Particulars>("where ref_no = '" + SqlQuote(refNo) + "'").OrderBy(s => s.Display_Order));
            ValuationDetailsColl = new ObservableCollection<Valuation_Details>(conn.GetList<Valuation_Details>("where ref_no = '" + SqlQuote(refNo) + "'").OrderBy(s => s.LastUpdate));
            ValuationLaboursColl = new ObservableCollection<Valuation_Labours>(conn.GetList<Valuation_Labours>("where ref_no = '" + SqlQuote(refNo) + "'").OrderBy(s => s.LastUpdate));
            ValuationPhotoColl = new ObservableCollection<Valuation_Photo>( conn.GetList<Valuation_Photo>("where ref_no = '"+SqlQuote(refNo)+"'"));

            // The model name is looked up only for a positive ModalID, and it fills the Modal text
            // shown on screen. A reference that matches no claim leaves ClaimDetails null.
            if (ClaimDetails != null && ClaimDetails.ModalID.HasValue && ClaimDetails.ModalID > 0)
            {
                ClaimDetails.Modal = conn.GetList<Master_Modal>().Where(s => s.ID == ClaimDetails.ModalID).FirstOrDefault().Name;
            }

            // The setter raised before Modal was filled on the same object, so this raise lets
            // bindings read the filled Modal.
            RaisePropertyChanged("ClaimDetails");
        }

        /// <summary>
        /// Starts a blank survey in "New" mode while keeping the current claim's type: a claim with
        /// ClaimType 3 yields a blank claim with ClaimType 3, and with no claim or no type the
        /// value is 1.
        /// </summary>
        public void clearScreen()
        {
            Mode = "New";
            long claimType = 1;
            if (ClaimDetails !=null)
            { if (ClaimDetails.ClaimType.HasValue)
                { claimType = ClaimDetails.ClaimType.Value; }
            }

            // A new header object replaces the old one, so nothing typed before carries over;
            // Ref_No, SelectedClaimType and the lookup lists are left as they are.
            ClaimDetails = new Claim_Details { PolicyNo = "", Insurers_Id = 0, Bill_No = 0, Party = "", Party_Address1 = "", Party_Address2 = "", Party_Address3 = "" };
            ClaimDetails.Claim_Date = DateTime.Today;
            ClaimDetails.Surveyor_Comments = "As per your instruction, I the under signed surveyor proceeded to - and found the damaged insured vehicle parked in the premises of the repairer for our inspection and final repair. After inspection  from out side and noting down the same. I instructed the repairer to dismentle such of the parts suffered damage in this accident. After through examination of each and every thing. Iassess the loss as here under :-";
            ClaimDetails.Remarks = "1. Damages are relevant to cause of accident. \r\n2. Documents & D.L. Verified is in order.\r\n3. Engine & Chassis No. physically verified and are tallying with documents.\r\n4. Digital Photos enclosed herewith.";
            // New empty collections are created instead of clearing the old ones, so each setter
            // raises its change.
            ValuationDetailsColl = new ObservableCollection<Valuation_Details>();
            ValuationParticularsColl = new ObservableCollection<Valuation_Particulars>();
            ValuationLaboursColl = new ObservableCollection<Valuation_Labours>();
            ValuationPhotoColl = new ObservableCollection<Valuation_Photo>();
            // Assigned after the new header exists, because claimType was read from the header
            // just replaced.
            ClaimDetails.ClaimType = claimType;
            RaisePropertyChanged("ClaimDetails");
        }      
        
        /// <summary>
        /// Writes the current survey in one transaction; on any exception it rolls back and
        /// rethrows, so the caller sees the failure and the database keeps its earlier state.
        /// </summary>
        public void SaveSurvey()
        {
            // As an IDbConnection, so Update is SimpleCRUD's and not SQLiteConnection's event.
            IDbConnection conn = DBHelper.Instance.DBFactory;
             ClaimDetails.ref_no = Ref_No;

            if (Mode == "New")
            {
                using (IDbTransaction dt = conn.BeginTransaction())
                {
                    try
                    {
                        // A non-empty model name is matched to Master_Modal after trimming both
                        // sides; an unknown name is inserted as a new row and the key returned by
                        // Insert becomes ClaimDetails.ModalID. A null or empty name leaves ModalID
                        // as it was.
                        if (ClaimDetails.Modal != null && ClaimDetails.Modal.Length > 0)
                        {
                            Master_Modal mm = conn.GetList<Master_Modal>().FirstOrDefault(s => s.Name.Trim() == ClaimDetails.Modal.Trim());
                            if (mm == null)
                            {
                                mm = new Master_Modal
                                {
                                    Name = ClaimDetails.Modal,
                                    ID = 0
                                };
                                mm.ID = Convert.ToInt32(conn.Insert(mm));
                                Master_ModalColl.Add(mm.Name);
                            }

                            ClaimDetails.ModalID = mm.ID;
                        }

                        // Each child row is stamped with the header's reference and given rowid 0,
                        // so rows carried over from a loaded or copied survey do not bring their
                        // old keys into the insert.
                        ValuationParticularsColl.ToList().ForEach(s => { s.ref_no = ClaimDetails.ref_no; s.rowid = 0; });
                        ValuationDetailsColl.ToList().ForEach(s => { s.ref_no = ClaimDetails.ref_no; s.rowid = 0; });
                        ValuationLaboursColl.ToList().ForEach(s => { s.ref_no = ClaimDetails.ref_no; s.rowid = 0; });
                        ValuationPhotoColl.ToList().ForEach(s => { s.ref_no = ClaimDetails.ref_no; s.rowid = 0; });

                        // The header is inserted before its child rows, all inside the same
                        // transaction.
                        conn.Insert(ClaimDetails);

                        foreach (Valuation_Details item in ValuationDetailsColl)
                        { conn.Insert(item); }

                        foreach (Valuation_Labours item in ValuationLaboursColl)
                        { conn.Insert(item); }

                        foreach (Valuation_Particulars item in ValuationParticularsColl)
                        { conn.Insert(item); }

                        foreach (Valuation_Photo item in ValuationPhotoColl)
                        { conn.Insert(item); }

                        dt.Commit();
                    }
                    catch (Exception)
                    {
                        dt.Rollback();
                        throw;
                    }
                }

                // After commit the lookup lists are read again, so the new reference can appear
                // among the recent ten, and the survey is reloaded from the database, replacing
                // the in-memory objects with the stored rows. Mode is not changed here.
                loadDefaultData();
                LoadRefNo(ClaimDetails.ref_no);
            }
            else
            {
                using (IDbTransaction dt = conn.BeginTransaction())
                {
                    try
                    {
                        if (ClaimDetails.Modal != null && ClaimDetails.Modal.Length > 0)
                        {
                            Master_Modal mm = conn.GetList<Master_Modal>().FirstOrDefault(s => s.Name.Trim() == ClaimDetails.Modal.Trim());
                            if (mm == null)
                            {
                                mm = new Master_Modal
                                {
                                    Name = ClaimDetails.Modal,
                                    ID = 0
                                };
                                mm.ID = Convert.ToInt32(conn.Insert(mm));
                                Master_ModalColl.Add(mm.Name);
                            }

                            ClaimDetails.ModalID = mm.ID;
                        }
                                                
                        conn.Update(ClaimDetails);

                        // The edit path does not match rows one by one. Every child row for this
                        // reference is deleted and then inserted again, so the keys are reset here
                        // for the same reason as on insert. Lines added since the load have no
                        // reference yet (or another survey's), so each row is stamped with this one.
                        ValuationParticularsColl.ToList().ForEach(s => { s.ref_no = ClaimDetails.ref_no; s.rowid = 0; });
                        ValuationDetailsColl.ToList().ForEach(s => { s.ref_no = ClaimDetails.ref_no; s.rowid = 0; });
                        ValuationLaboursColl.ToList().ForEach(s => { s.ref_no = ClaimDetails.ref_no; s.rowid = 0; });
                        ValuationPhotoColl.ToList().ForEach(s => { s.ref_no = ClaimDetails.ref_no; s.rowid = 0; });

                       // conn.Query runs each delete. Every table is emptied for this reference
                       // and refilled from its collection inside the transaction, so a failure
                       // part way rolls back to the earlier rows. Unlike the insert path, nothing
                       // is reloaded afterward.
                       conn.Query("delete from Valuation_Details  where ref_no=@ref_no", new { ref_no = ClaimDetails.ref_no });
                       foreach (Valuation_Details item in ValuationDetailsColl)
                       {conn.Insert(item);}

                        conn.Query("delete from Valuation_Labours  where ref_no=@ref_no", new { ref_no = ClaimDetails.ref_no });
                        foreach (Valuation_Labours item in ValuationLaboursColl)
                        {
                            conn.Insert(item);
                        }

                        conn.Query("delete from Valuation_Particulars  where ref_no=@ref_no", new { ref_no = ClaimDetails.ref_no });
                        foreach (Valuation_Particulars item in ValuationParticularsColl)
                        {
                            conn.Insert(item);
                        }

                        conn.Query("delete from Valuation_Photo  where ref_no=@ref_no", new { ref_no = ClaimDetails.ref_no });
                        foreach (Valuation_Photo item in ValuationPhotoColl)
                        {
                            conn.Insert(item);
                        }

                        dt.Commit();
                    }
                    catch (Exception)
                    {
                        dt.Rollback();
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// Deletes one photo row, found in ValuationPhotoColl by reference with both sides trimmed
        /// and by path with only the stored path trimmed. The parameter Ref_No hides the property
        /// of that name here. The photo stays in the collection, and any exception is caught and
        /// dropped, so the caller gets no sign of a failed delete.
        /// </summary>
        public void DeletePhoto(string Ref_No, string path)
        {
            try
            {
                var conn = DBHelper.Instance.DBFactory;
                Valuation_Photo objphoto = ValuationPhotoColl.Where(s => s.ref_no.Trim() == Ref_No.Trim() && s.Path.Trim() == path).FirstOrDefault();
                conn.Delete<Valuation_Photo>(objphoto);
            }
            catch (Exception)
            {
            }
        }

        #region DB process
        /// <summary>
        /// Reloads the header by exact Ref_No, then deletes the four child tables' rows and the
        /// header in one transaction. If no claim has that reference, ClaimDetails becomes null,
        /// the first delete throws, and the rollback and rethrow leave the database as it was. The
        /// found header stays in ClaimDetails afterward.
        /// </summary>
        public void DeleteSurvey()
        {
            var conn = DBHelper.Instance.DBFactory;
            using (IDbTransaction dt = conn.BeginTransaction())
            {
                try
                {
                    ClaimDetails = conn.GetList<Claim_Details>("where ref_no = '" + SqlQuote(Ref_No) + "'").FirstOrDefault();

                    conn.Query("delete from Valuation_Details  where ref_no=@ref_no", new { ref_no = ClaimDetails.ref_no });
                    conn.Query("delete from Valuation_Labours  where ref_no=@ref_no", new { ref_no = ClaimDetails.ref_no });
                    conn.Query("delete from Valuation_Particulars  where ref_no=@ref_no", new { ref_no = ClaimDetails.ref_no });
                    conn.Query("delete from Valuation_Photo  where ref_no=@ref_no", new { ref_no = ClaimDetails.ref_no });
                    conn.Delete(ClaimDetails);

                    dt.Commit();
                }
                catch (Exception)
                {
                    dt.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Saves the survey on screen as a new survey under Copy_To_Ref_No: the reference is
        /// switched on Ref_No and the header, the header's rowid is reset, and SaveSurvey's insert
        /// path writes the child rows with fresh keys.
        /// </summary>
        public bool CopySurvey() 
        {
            Ref_No = Copy_To_Ref_No;
            ClaimDetails.ref_no = Copy_To_Ref_No;
            ClaimDetails.rowid = 0;
           
            // Clearing the bound collection also empties the photos on screen, so the copy is
            // saved with no photos.
            ValuationPhotoColl.Clear();

            Mode = "New";

            SaveSurvey();
            // Always true when it returns; a failed save arrives as the exception SaveSurvey
            // rethrows.
            return true;
        }
        /// <summary>
        /// Shows the saved survey's report through Survey Report Reprint's code, so it is the same
        /// report, read from the database.
        /// </summary>
        public void PrintSurvey()
        {
            RptSurveyDetailsPrintDlg rpt = new RptSurveyDetailsPrintDlg();
            // ClaimDetails must not be null when this runs; only its ref_no is passed on.
            rpt.ShowReport(ClaimDetails.ref_no);
            // The dialog itself is never shown; closing it takes it off the application's windows.
            rpt.Close();
        }
        #endregion

        #endregion
    }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Claim_Management.Library;
using Claim_Management.ViewModel;
using ClaimManagementLib.Model;

namespace Claim_Management.View
{
    /// <summary>
    /// The survey entry page shown in the main window's page area.
    /// </summary>
    public partial class SurveyDetails : Page
    {
        public SurveyDetails()
        {
            InitializeComponent();
            this.Loaded += SurveyDetails_Loaded;
        }

        public SurveyDetailsViewModel Vm
        {
            get { return (SurveyDetailsViewModel)DataContext; }
        }

        void SurveyDetails_Loaded(object sender, RoutedEventArgs e)
        {
            Vm.loadDefaultData();
        }

        /// <summary>
        /// Loads the survey with this reference, found regardless of case and surrounding spaces,
        /// for editing. The Load button and the main window's search use it.
        /// </summary>
        public void LoadSurvey(string refNo)
        {
            if (refNo == null || refNo.Trim().Length == 0)
            {
                return;
            }
            UiServices.SetBusyState();
            Vm.LoadRefNo(refNo);
            if (Vm.ClaimDetails == null)
            {
                MessageBox.Show("There is no survey with Ref No " + refNo, "Message");
                Vm.clearScreen();
                Vm.refreshValuationParticular();
                return;
            }
            Vm.Ref_No = Vm.ClaimDetails.ref_no;
            Vm.Mode = "Edit";
        }

        /// <summary>
        /// True when the screen holds the saved survey whose reference is shown; otherwise says so.
        /// </summary>
        private bool IsSurveyLoaded()
        {
            if (Vm.Mode == "Edit" && Vm.Ref_No == Vm.ClaimDetails.ref_no)
            {
                return true;
            }
            MessageBox.Show("Ref No " + Vm.Ref_No + " is not a loaded survey. Load or save it first.", "Message");
            return false;
        }

        /// <summary>
        /// A blank survey of the same claim type, with its particulars and no reference.
        /// </summary>
        private void NewSurvey()
        {
            Vm.clearScreen();
            Vm.Ref_No = "";
            Vm.refreshValuationParticular();
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            NewSurvey();
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            LoadSurvey(Vm.Ref_No);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (Vm.Ref_No == null || Vm.Ref_No.Trim().Length == 0)
            {
                MessageBox.Show("Ref No is required", "Message");
                return;
            }
            if (Vm.Mode == "New" && Vm.IsRefNoExists(Vm.Ref_No))
            {
                MessageBox.Show("Ref No " + Vm.Ref_No + " already exists", "Message");
                return;
            }
            // An edited survey is saved only under the reference it was loaded with.
            if (Vm.Mode != "New" && !IsSurveyLoaded())
            {
                return;
            }
            UiServices.SetBusyState();
            Vm.SaveSurvey();
            // The survey is now saved, so a second Save updates it instead of adding it again.
            Vm.Ref_No = Vm.ClaimDetails.ref_no;
            Vm.Mode = "Edit";
            MessageBox.Show("Survey saved", "Message");
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!IsSurveyLoaded())
            {
                return;
            }
            if (MessageBox.Show("Do you want to Delete Survey? " + Vm.Ref_No, "Message", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            UiServices.SetBusyState();
            Vm.DeleteSurvey();
            Vm.loadDefaultData();
            NewSurvey();
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            if (!IsSurveyLoaded())
            {
                return;
            }
            CopySurvey copy = new CopySurvey { Owner = Application.Current.MainWindow, DataContext = Vm };
            copy.ShowDialog();
            // The copy was saved and loaded, so it is the survey edited from now on.
            if (copy.Mode == "Saved")
            {
                Vm.Ref_No = Vm.ClaimDetails.ref_no;
                Vm.Mode = "Edit";
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            if (!IsSurveyLoaded())
            {
                return;
            }
            UiServices.SetBusyState();
            Vm.PrintSurvey();
        }

        /// <summary>
        /// Opens the e-mail dialog with the saved survey's report as a PDF (the attachment with an
        /// empty path) and the survey's photos whose files still exist.
        /// </summary>
        private void btnEmail_Click(object sender, RoutedEventArgs e)
        {
            if (!IsSurveyLoaded())
            {
                return;
            }
            UiServices.SetBusyState();
            RptSurveyDetailsPrintDlg rpt = new RptSurveyDetailsPrintDlg();
            byte[] report = rpt.RenderPdf(Vm.ClaimDetails.ref_no);
            rpt.Close();

            List<MailAttachment> attachments = new List<MailAttachment> { new MailAttachment(report, "SurveyReport_" + Vm.ClaimDetails.ref_no + ".pdf", "") };
            foreach (Valuation_Photo photo in Vm.ValuationPhotoColl.Where(s => File.Exists(s.Path)))
            {
                attachments.Add(new MailAttachment(File.ReadAllBytes(photo.Path), Path.GetFileName(photo.Path), photo.Path));
            }

            SendEmailDlg email = new SendEmailDlg { Owner = Application.Current.MainWindow, DataContext = Vm, AttachmentColl = attachments };
            email.ShowDialog();
        }

        /// <summary>
        /// Opens the insurer dialog to add an insurer or edit the chosen one, then reloads the
        /// insurers, keeping the claim's choice.
        /// </summary>
        private void btnInsurer_Click(object sender, RoutedEventArgs e)
        {
            string mode = ((Button)sender).CommandParameter.ToString();
            Master_Insurers selected = cmbInsurer.SelectedItem as Master_Insurers;
            if (mode == "Edit" && selected == null)
            {
                return;
            }

            InsurersDlg insurers = new InsurersDlg { Owner = Application.Current.MainWindow, Mode = mode };
            insurers.Vm.SelectedMaster_Insurers = selected;
            insurers.Vm.Master_Insurers_NewInstance = mode == "Add" ? new Master_Insurers()
                : new Master_Insurers { Name = selected.Name, Address = selected.Address, EmailID = selected.EmailID };
            insurers.ShowDialog();

            long? insurerId = Vm.ClaimDetails.Insurers_Id;
            insurers.Vm.Refresh();
            Vm.Insurers_Masters = new ObservableCollection<Master_Insurers>(insurers.Vm.Master_InsurersColl);
            // A new list can clear the box's choice, so the claim's insurer is set back.
            Vm.ClaimDetails.Insurers_Id = insurerId;
            Vm.RaisePropertyChanged("ClaimDetails");
        }

        private void cmbClaimType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Vm.refreshValuationParticular();
        }

        /// <summary>
        /// Adds a line chosen from past valuations of the claim's vehicle model.
        /// </summary>
        private void btnPastValuation_Click(object sender, RoutedEventArgs e)
        {
            SearchAssessmentDetailsDlg search = new SearchAssessmentDetailsDlg { Owner = Application.Current.MainWindow };
            search.SetModal(Vm.ClaimDetails.Modal);
            search.ShowDialog();
            if (search.selected_ValuationDetails != null)
            {
                Vm.ValuationDetailsColl.Add(search.selected_ValuationDetails);
            }
        }

        /// <summary>
        /// The chosen picture joins the survey's photos; it is written with the survey on Save.
        /// </summary>
        private void btnAddPhoto_Click(object sender, RoutedEventArgs e)
        {
            PhotoDlg photo = new PhotoDlg { Owner = Application.Current.MainWindow };
            photo.ShowDialog();
            if (photo.isSaved && photo.FileName.Tag != null)
            {
                Vm.ValuationPhotoColl.Add(new Valuation_Photo { ref_no = Vm.Ref_No, Name = photo.FileName.Text, Path = photo.FileName.Tag.ToString() });
            }
        }

        private void btnDeletePhoto_Click(object sender, RoutedEventArgs e)
        {
            Valuation_Photo photo = lstPhoto.SelectedItem as Valuation_Photo;
            if (photo == null)
            {
                return;
            }
            if (MessageBox.Show("Do you want to delete the photo? " + photo.Name, "Message", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            Vm.DeletePhoto(photo.ref_no, photo.Path);
            Vm.ValuationPhotoColl.Remove(photo);
        }
    }
}

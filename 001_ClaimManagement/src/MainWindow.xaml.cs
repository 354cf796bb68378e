/*
 * Hosts the application shell. On first load it asks for a password, enforces the trial limit for
 * unregistered copies, migrates the database and starts the view model's background and archive
 * tasks. It then binds F6 and F1 to the two search commands and navigates to the survey page. Menu
 * and command handlers each open a modal dialog, and only the survey search feeds its result back
 * into the kept survey page. Closing the window ends the whole application.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Claim_Management.View;
using AutoUpdaterDotNET;
using Claim_Management.ViewModel;
using Claim_Management.Library;

namespace Claim_Management
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : NavigationWindow
    {
        #region Declare Global Variables

        /// <summary>
        /// Gets its F6 key gesture in the Loaded handler; being static, the command and its gesture
        /// list are shared by every window that uses it.
        /// </summary>
        public static RoutedCommand CommandSearchValuation = new RoutedCommand();

        /// <summary>
        /// Static like the valuation command, and given F1 in the Loaded handler.
        /// </summary>
        public static RoutedCommand CommandSearchSurvey = new RoutedCommand();

        /// <summary>
        /// The survey page shown in the page area once startup is done; null until then.
        /// </summary>
        private SurveyDetails surveyDetailsPage;

        #endregion

        public MainWindow()
        {
            InitializeComponent();
            this.Loaded += MainWindow_Loaded;
            this.Closed += MainWindow_Closed;
            this.Navigating += new NavigatingCancelEventHandler(MainWindow_Navigating);
        }
        void MainWindow_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Only a refresh is cancelled; back, forward and new navigations go through unchanged.
            if (e.NavigationMode == NavigationMode.Refresh)
            {
                e.Cancel = true;   // Stops the pages being reloaded on refresh
            }
        }

        /// <summary>
        /// Reads the view model from DataContext on each access. A DataContext of another type
        /// makes the cast throw, and a null one yields null.
        /// </summary>
        public MainViewModel Vm
        {
            get { return (MainViewModel)this.DataContext; }
        }


        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The effect stays on while the password and trial dialogs are up, and is cleared once
            // both checks pass.
            UiServices.ApplyEffect(this);
            PasswordDlg pwd = new PasswordDlg { Owner = this };
            pwd.ShowDialog();
            // Anything but an accepted password closes the main window, and its Closed handler
            // then shuts the application down.
            if (!pwd.DialogResult.Value)
            {
                this.Close();
                return;
            }
            if (!Vm.isRegistered())
            {
                // The trial allows fewer than ten claims. With 9 saved claims startup goes on;
                // with 10 or more the user sees the expiry message and then the About dialog,
                // where a code can be entered, before shutdown is requested.
                if (Vm.TotalClaims >= 10)
                {
                    System.Windows.MessageBox.Show(Properties.Resources.TrialPeriodExpired, Properties.Resources.Message);
                    AboutUSDlg about = new AboutUSDlg { Owner = this };
                    about.ShowDialog();
                    Application.Current.Shutdown();
                }
            }
            UiServices.ClearEffect(this);

            //Migrate the DB if the app is new than DB.
            MigrateDB.Instance.MigrateDb();

            // These run after the migration step and before the first page is shown.
            Vm.LoginBackgroundTasks();
            Vm.ArchiveVerify();

            // F6 is tied to the valuation search command and F1 to the survey search command.
            CommandSearchValuation.InputGestures.Add(new KeyGesture(Key.F6));
            CommandSearchSurvey.InputGestures.Add(new KeyGesture(Key.F1));

            // The page is kept in a field so loadSearchSurvey can later load a chosen survey into
            // it.
            surveyDetailsPage = new SurveyDetails();
            Navigate(surveyDetailsPage);
        }

        void MainWindow_Closed(object sender, EventArgs e)
        {
            // Shutting down the application closes any other open windows along with the main one.
            Application.Current.Shutdown();
        }


        /// <summary>
        /// Exit shuts the application down directly, without closing the window first.
        /// </summary>
        private void mnuExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void mnuSurveyReportReprint_Click(object sender, RoutedEventArgs e)
        {
            // The report, bill and ledger dialogs are owned by Application.Current.MainWindow,
            // which keeps each one in front of the main window while it is modal.
            RptSurveyDetailsPrintDlg rptSurveyLetter = new RptSurveyDetailsPrintDlg { Owner = Application.Current.MainWindow };
            rptSurveyLetter.ShowDialog();
        }

        private void mnuBillReprint_Click(object sender, RoutedEventArgs e)
        {
            RptBillPrintDlg rptBillPrint = new RptBillPrintDlg { Owner = Application.Current.MainWindow };
            rptBillPrint.ShowDialog();
        }
       
        private void mnuRptSurveyLedger_Click(object sender, RoutedEventArgs e)
        {
            RptSurveyLedger rptSurveyLedger = new RptSurveyLedger { Owner = Application.Current.MainWindow };
            rptSurveyLedger.ShowDialog();
        }

        private void mnuRptServiceTaxCollectionDetails_Click(object sender, RoutedEventArgs e)
        {
            rptServiceTaxCollectionDlg rptServicetaxCollection = new rptServiceTaxCollectionDlg { Owner = Application.Current.MainWindow };
            rptServicetaxCollection.ShowDialog();
        }
       
        private void AboutUs_Click(object sender, RoutedEventArgs e)
        {
            // The effect marks the main window as background while the About dialog is modal, and
            // is removed once that dialog closes.
            UiServices.ApplyEffect(this);
            AboutUSDlg about = new AboutUSDlg { Owner = this };
            about.ShowDialog();
            UiServices.ClearEffect(this);
        }

        private void mnuBilling_Click(object sender, RoutedEventArgs e)
        {
            BillingDlg billing = new BillingDlg { Owner = this };
            billing.ShowDialog();
        }

        private void mnuBackup_Click(object sender, RoutedEventArgs e)
        {
            BackupDlg backup = new BackupDlg { Owner = this };
            backup.ShowDialog();
        }

        /// <summary>
        /// The key shortcut and the menu item call the same loader, so both open the same dialog.
        /// </summary>
        private void SearchValuationDetailsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            loadSearchValuationDetails();
        }
        private void SearchSurveyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            loadSearchSurvey();
        }

        private void mnuSearchSurvey_Click(object sender, RoutedEventArgs e)
        {
            loadSearchSurvey();
        }

        private void mnuSearchValuation_Click(object sender, RoutedEventArgs e)
        {
            loadSearchValuationDetails();
        }

        /// <summary>
        /// Opens the assessment search modally; nothing is read back from it after it closes.
        /// </summary>
        private void loadSearchValuationDetails()
        {
            SearchAssessmentDetailsDlg srch = new SearchAssessmentDetailsDlg { Owner = Application.Current.MainWindow };
            srch.ShowDialog();
        }
        private void loadSearchSurvey()
        {
            // ShowDialog blocks until the search closes, so SelectedRef is read only after the
            // user is done.
            Search search = new Search { Owner = Application.Current.MainWindow };
            search.ShowDialog();
            // A chosen reference loads into the survey page; an empty one means nothing was chosen.
            if (surveyDetailsPage != null && search.SelectedRef != null && search.SelectedRef.Length > 0)
            {
                surveyDetailsPage.LoadSurvey(search.SelectedRef);
            }
        }

        private void Contact_Vendor_Click(object sender, RoutedEventArgs e)
        {
            ReportIssueDlg issue = new ReportIssueDlg { Owner = Application.Current.MainWindow };
            issue.ShowDialog();
        }

    }
}

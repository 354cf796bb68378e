/*
 * Copies the survey shown in the bound SurveyDetailsViewModel to a new reference number. The
 * target number is cleared on load, then the copy button checks that it is non-empty and not
 * already in use and asks for confirmation before the view model copies. Mode tells the caller the
 * outcome: "Saved" after a successful copy, "Closed" after the close button, and null if the
 * window is closed any other way.
 */
using Claim_Management.Library;
using Claim_Management.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Claim_Management.View
{
    /// <summary>
    /// Interaction logic for CopySurveyDlg.xaml
    /// </summary>
    public partial class CopySurvey : Window
    {
        public  CopySurvey()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(CopySurvey_Loaded);
          }
         
        public string Mode { get; set; }
        void CopySurvey_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleared on load so a target number from an earlier use of the same view model does
            // not carry over.
            Vm.Copy_To_Ref_No = "";

        }
               public SurveyDetailsViewModel Vm
        {
            get
            {
                return (SurveyDetailsViewModel)DataContext;
            }
        }
   
   
        /// <summary>
        /// Sets "Closed" before closing so the caller can tell a deliberate cancel from a saved
        /// copy.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Mode = "Closed";
            Close();


        }
        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // An empty target does nothing, with no message, and the dialog stays open.
            if (Vm.Copy_To_Ref_No.Length == 0)
            {
                return;
            }
            if (Vm.IsRefNoExists(Vm.Copy_To_Ref_No))
            {
                MessageBox.Show("Ref No " + Vm.Copy_To_Ref_No + " already exists", "Message");
                return;
            }
            if (MessageBox.Show("Do you want to Copy Survey? \n" + " from : " + Vm.Ref_No + "\n" + " To : " + Vm.Copy_To_Ref_No, "Message", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }

            UiServices.SetBusyState();

            // When the copy reports failure, Mode is left as it was and the dialog stays open so
            // the user can retry or cancel.
            if (Vm.CopySurvey())
            {
                Mode = "Saved";
                Close();

             }
        }


    }
}

/*
 * Search dialog for valuation details, bound to a SearchAssessmentViewModel. On load, or when the
 * caller calls SetModal first, it loads the model list if needed and selects a model. Each Return
 * or Tab in the search box, and each model change, runs a new search. When the user picks a row by
 * double-clicking or with the select button, it goes into selected_ValuationDetails for the caller
 * to read after the window closes. Closing by Escape or the close button leaves that property
 * null.
 */
using Claim_Management.Library;
using Claim_Management.ViewModel;
using ClaimManagementLib.Model;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Linq;


namespace Claim_Management.View
{
    /// <summary>
    /// Interaction logic for SearchAssessmentDetailsDlg.xaml
    /// </summary>
    public partial class SearchAssessmentDetailsDlg : Window
    {
        string _selectButtonText;
        public SearchAssessmentDetailsDlg()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SearchAssessmentDetailsDlg_Loaded);

        }

        public Valuation_Details selected_ValuationDetails { get; set; }

        void SearchAssessmentDetailsDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // The Escape handler is attached each time this method runs, including when SetModal
            // calls it directly.
            this.KeyDown += new KeyEventHandler(Search_KeyDown);
            if (Vm.Master_ModalColl == null)
            {
                Vm.LoadDetails();
            }

            // The first model is chosen only when none is set, so a model already on the view
            // model is kept.
            if (Vm.Master_ModalColl.Count > 0)
            {
                if (Vm.Modal == null)
                {
                    cmbModal.SelectedIndex = 0;
                }

            }
        }

        public string SelectButtonText
        {
            get
            {
                // A null or empty text falls back to "Select", so callers only set it to use a
                // different label.
                if (string.IsNullOrEmpty(_selectButtonText))
                {
                    return "Select";

                }
                return _selectButtonText;
            }
            set
            {
                _selectButtonText = value;
            }
        }
        public void SetModal(string Modal)
        {
            // Runs the load logic directly so the model list exists before a name is looked up,
            // even when this is called before the window is shown.
            SearchAssessmentDetailsDlg_Loaded(null, null);
            this.grdSearch.Columns[0].Visibility = System.Windows.Visibility.Visible;

            // A null or empty name selects the first model. This assumes the list is not empty,
            // since index 0 is set without checking.
            if ((Modal == null) || (Modal.Length == 0))
            { cmbModal.SelectedIndex = 0; return; }

            // A name that matches no model sets Modal to null.
            Vm.Modal  =  Vm.Master_ModalColl.Where(s => s.Name == Modal).FirstOrDefault();
        }

        void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                Close();
            }
        }
        public SearchAssessmentViewModel Vm
        {
            get
            {
                return (SearchAssessmentViewModel)DataContext;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();

        }

        private void select_Click(object sender, RoutedEventArgs e)
        {
            // Unlike a double-click, this copies the current selection even when it is null.
            selected_ValuationDetails = Vm.selected_ValuationDetails;
            Close();

        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            // Ignores double-clicks where no row is selected or the selected row has no ref_no,
            // such as a header or an empty row.
            if (Vm.selected_ValuationDetails == null || Vm.selected_ValuationDetails.ref_no == null )
            { return; }
            selected_ValuationDetails = Vm.selected_ValuationDetails;
            Close();

        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) || (e.Key == Key.Tab))
            {
                UiServices.SetBusyState();
                Vm.Search(txtSearch.Text);
            }
        }

        private void DataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            var grid = sender as DataGrid;
            // Keeps only the current cell's column. With five columns and the current cell at
            // display index 2, Ctrl+C copies just that one value.
            var copiedCell = e.ClipboardRowContent[grid.CurrentCell.Column.DisplayIndex];
            e.ClipboardRowContent.Clear();
            e.ClipboardRowContent.Add(copiedCell);
        }

        private void cmbModal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each model change searches again with the text already typed, so results always
            // match the selected model.
            UiServices.SetBusyState();
            Vm.Search(txtSearch.Text);
        }


    }
}

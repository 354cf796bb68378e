/*
 * A modal window for searching claims and choosing a claim reference. Pressing Enter in the search
 * box runs the view model's search on the typed text. Clicking a row's select button or
 * double-clicking the grid stores that row's reference in SelectedRef and closes the window, so
 * the caller reads SelectedRef after the window closes. Escape sets SelectedRef to "" and closes.
 * The view model is taken from DataContext, so a SearchViewModel must be set as DataContext before
 * these handlers run.
 */
using System.CodeDom;
using ClaimManagementLib;
using Claim_Management.Library;
using Claim_Management.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
namespace Claim_Management.View
{
    public partial class Search : Window
    {
        public Search()
        {
            InitializeComponent();
            
            Loaded += Search_Loaded;
        }

        void Search_Loaded(object sender, RoutedEventArgs e)
        {
            this.KeyDown += Search_KeyDown;
        }

        void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                SelectedRef = "";
                Close();
            }
        }
        /// <summary>
        /// Stays null until a selection or Escape sets it; Escape gives "" instead.
        /// </summary>
        public string SelectedRef
        {
            get; set;
        }
        public ViewModel.SearchViewModel Vm
        {
            get { return (ViewModel.SearchViewModel)DataContext; }
        }

        /// <summary>
        /// Closes without touching SelectedRef, so it keeps whatever value it already had.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                UiServices.SetBusyState();
                Vm.Search(txtSearch.Text);
            }
        }

        private void select_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the reference of its row.
            SelectedRef = ((ButtonBase)sender).Tag.ToString();
            Close();
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens when no row is selected or the row has no reference.
            if (Vm.selected_claimDetails != null && Vm.selected_claimDetails.ref_no != null)
            {
                SelectedRef = Vm.selected_claimDetails.ref_no;
                Close();
            }
        }

        private void DataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            // Keeps only the current cell in the copied row. For example, with the current cell in
            // the third displayed column, index 2 is kept and every other cell is dropped.
            DataGridClipboardCellContent item = e.ClipboardRowContent[dg.CurrentCell.Column.DisplayIndex];
            e.ClipboardRowContent.Clear();
            e.ClipboardRowContent.Add(item);
        }
    }
}

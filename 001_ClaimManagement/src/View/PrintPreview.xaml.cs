using System.Windows;

namespace Claim_Management.View
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml. The report dialogs fill reportViewer with the data
    /// sources and the definition, refresh it, and show the window.
    /// </summary>
    public partial class PrintPreview : Window
    {
        public PrintPreview()
        {
            InitializeComponent();
        }
    }
}

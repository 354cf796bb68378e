/*
 * Code-behind for a dialog that lets the user pick an image file, previews it, and reports whether
 * the user chose to save. All three buttons share one click handler that branches on each button's
 * CommandParameter. Selecting shows the file's base name, stores its full path, and displays the
 * picture. Save sets isSaved before closing, so the caller should read the flag after the window
 * closes.
 */
using Claim_Management.ViewModel;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Claim_Management.View
{
    /// <summary>
    /// Interaction logic for PhotoDlg.xaml
    /// </summary>
    public partial class PhotoDlg : Window
    {
        public PhotoDlg()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Stays false unless Save is clicked.
        /// </summary>
        public bool isSaved
        {
            get; set;
        }

        //button click event
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            String btnName = ((System.Windows.Controls.Button)sender).CommandParameter.ToString();

            if (btnName == "Select")
            {
                System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();

                // image filters
                open.Title = "Select A File";
                open.InitialDirectory = "";
                open.Filter = "Image Files (*.gif,*.jpg,*.jpeg,*.bmp,*.png)|*.gif;*.jpg;*.jpeg;*.bmp;*.png";
                open.FilterIndex = 1;

                // Set file name to appear in text box
                if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    FileName.Text = System.IO.Path.GetFileNameWithoutExtension(open.FileName);
                    // Text shows only the base name, so Tag keeps the full path; for
                    // C:\pics\car.jpg, Text is "car" and Tag is the whole path.
                    FileName.Tag = open.FileName;

                    //create image
                    BitmapImage bitmap = new BitmapImage(new Uri(open.FileName));
                    imgClip.Source = bitmap;
                }
                else
                    error.Content = "You didn't select any image file....";

            }
            if (btnName == "Save")//save photo
            {
                isSaved = true;
                this.Close();
            }
            // Exit closes without touching isSaved, so it stays false.
            if (btnName == "Exit")
                this.Close();
        }
    }
}

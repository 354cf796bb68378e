/*
 * Backs up the two SQLite databases to a folder the user picks. The backup button asks for
 * confirmation, checks that the folder exists and calls Backup. Backup compacts both databases and
 * closes their connections, then either gzips each file in the data folder or copies both database
 * files. Check boxes choose compression and whether the day's date is added to the names. Failures
 * are shown and leave the dialog open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Claim_Management.ViewModel;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using Claim_Management.Library;

namespace Claim_Management.View
{
    /// <summary>
    /// Interaction logic for BackupDlg.xaml
    /// </summary>
    public partial class BackupDlg : Window
    {
        public BackupDlg()
        {
            InitializeComponent();
            Loaded += BackupDlg_Loaded;
        }

        /// <summary>
        /// The location box starts with the stored path from the settings, set as both its text and
        /// its tooltip.
        /// </summary>
        void BackupDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Vm.LoadContent();
            txtLocation.Text = Vm.MasterSettings.Path;
            txtLocation.ToolTip = Vm.MasterSettings.Path;
        }

        public MainViewModel Vm
        {
            get { return (MainViewModel)this.DataContext; }
        }

        private void btnBackup_Click(object sender, RoutedEventArgs e)
        {
            // Answering No cancels; only Yes goes on.
            if (MessageBox.Show("Do you want to start backup ? ", "Message", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;
            // Only an existing folder is accepted; the dialog does not create one.
            if (!Directory.Exists(txtLocation.Text.Trim()))
            {
                MessageBox.Show("Invalid to location, Please provide the valid existing folder", "Backup Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Any exception from Backup is shown with its message and the dialog stays open so the
            // user can retry; on success the dialog closes.
            try
            {
                Backup();
                MessageBox.Show("Backup completed successfully!!", "Message");
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("There was some issue while taking the backup \n Error is : " + ex.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void Backup()
        {
            UiServices.SetBusyState();
            // Both databases are vacuumed and their connections closed before the files are read,
            // so the copies are compacted and no longer held open.
            DBHelper.Instance.VACUUMdb();
            DBHelper.Instance.VACUUMArchivedb();
            DBHelper.Instance.DBFactory.Close();
            DBHelper.Instance.DBFactoryArchive.Close();
            string backupCopy = "ClaimManagement";
            string backupCopyArchive = "ClaimManagementArchive.db";
            string originalDB = AppDomain.CurrentDomain.BaseDirectory + "Data\\ClaimManagement.db";
            string originalDBArchive = AppDomain.CurrentDomain.BaseDirectory + "Data\\ClaimManagementArchive.db";
            // With the date option the main copy is named ClaimManagement, then the date in
            // dd-MM-yyyy form, then .db; the archive copy never gets a date.
            if (chkAppendDate.IsChecked.Value)
                backupCopy += DateTime.Today.ToString("dd-MM-yyyy") + ".db";
            else
                backupCopy = "ClaimManagement.db";
            // Compression replaces copying: each data file is gzipped to the location, and the
            // method returns before any plain copy is made.
            if (chkisCompress.IsChecked.Value)
            {
                DirectoryInfo directorySelected = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + "\\data");
                foreach (FileInfo fi in directorySelected.GetFiles())
                    Compress(fi);

                return;
            }

            // Plain copies go into the typed location folder under the names chosen above.
            backupCopy = txtLocation.Text + "\\" + backupCopy;
            backupCopyArchive = txtLocation.Text + "\\" + backupCopyArchive;

            // Both files are always copied, so an earlier backup of the same size is replaced too.
            File.Copy(originalDB, backupCopy, true);
            // The archive copy keeps its fixed name, so each run overwrites the previous archive
            // backup in that folder.
            File.Copy(originalDBArchive, backupCopyArchive, true);
        }
        /// <summary>
        /// Gzips one file into the backup location. The output name is the file name without its
        /// extension, plus the date when that option is on, plus .gz; for example
        /// ClaimManagement.db becomes ClaimManagement.gz. File.Create replaces any existing file of
        /// that name.
        /// </summary>
        public void Compress(FileInfo fi)
        {
            using (FileStream inFile = fi.OpenRead())
            {
                // Prevent compressing hidden and 
                // already compressed files.
                if ((File.GetAttributes(fi.FullName)
                       & FileAttributes.Hidden)
                       != FileAttributes.Hidden & fi.Extension != ".gz")
                {
                    // Because the extension is dropped, the .gz name does not show the original
                    // file type.
                    string filename = System.IO.Path.GetFileNameWithoutExtension(fi.Name);
                    if (chkAppendDate.IsChecked.Value)
                    {
                        filename += DateTime.Today.ToString("dd-MM-yyyy");
                    }
                    // Create the compressed file.
                    using (FileStream outFile =
                                File.Create(txtLocation.Text + "\\" + filename + ".gz"))
                    {
                        using (GZipStream Compress =
                            new GZipStream(outFile,
                            CompressionMode.Compress))
                        {
                            // Copy the source file into 
                            // the compression stream.
                            inFile.CopyTo(Compress);
                        }
                    }
                }
            }
        }

        private void btnSelectFolder_Click(object sender, RoutedEventArgs e)
        {
            // The folder dialog starts at the current location, and only an OK result updates the
            // box and its tooltip.
            using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowserDialog.Description = "Select Backup Location";
                folderBrowserDialog.SelectedPath = txtLocation.Text;
                folderBrowserDialog.ShowNewFolderButton = true;
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    txtLocation.Text = folderBrowserDialog.SelectedPath;
                    txtLocation.ToolTip = folderBrowserDialog.SelectedPath;
                }
            }
        }
    }
}

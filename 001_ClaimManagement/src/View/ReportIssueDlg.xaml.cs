/*
 * Collects an issue report and emails it using the SMTP settings in the first Master_Settings row.
 * On load, every .log file in the logs folder beside the executable is read into AttachmentColl
 * and listed. The message body is pre-filled with a signature and sender from those settings.
 * Buttons are told apart by their CommandParameter: Send, Exit and AttachFile. Users can add files
 * or remove attachments they added, and a successful send deletes the attachment files and closes
 * the window.
 */
using Claim_Management.Library;
using ClaimManagementLib.Model;
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;


namespace Claim_Management.View
{
    /// <summary>
    /// Interaction logic for ReportIssueDlg.xaml
    /// </summary>
    public partial class ReportIssueDlg : Window
    {
      
        /// <summary>
        /// Holds each attachment's full bytes in memory. The list is bound directly, so every
        /// change needs a rebind and Items.Refresh to show up.
        /// </summary>
        public List<MailAttachment> AttachmentColl;

        public ReportIssueDlg()
        {
            InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(this.ReportIssueDlg_Loaded);
         

        }

        void ReportIssueDlg_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            AttachmentColl = new List<MailAttachment>();
            loadAttachments(); 
            lstAttachment.ItemsSource = AttachmentColl;
            this.UpdateLayout();

            // With no settings row, the message and sender boxes stay empty.
            Master_Settings settings = Dapper.SqlMapper.Query<ClaimManagementLib.Model.Master_Settings>(Library.DBHelper.Instance.DBFactory, "SELECT * FROM Master_Settings").FirstOrDefault();
            if (settings != null)
            {
                txtMessage.Text = "CMS Support team," + Environment.NewLine + Environment.NewLine + Environment.NewLine + "Regards" + Environment.NewLine + settings.Name + Environment.NewLine + "Phone:";
                txtFromEmail.Text = settings.mailFrom;
            }
         }

        public void loadAttachments(){

            try
            {
               
                // Goes up from the executing assembly's file to its folder, so logs are looked up
                // next to the program and not in the working directory.
                string appstartuppath = new DirectoryInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).Parent.FullName;
                string FilePath = appstartuppath + "\\" + "logs" ;

                foreach (string f in Directory.GetFiles(FilePath, "*.log"))
                {

                    Byte[] fi = File.ReadAllBytes(f);
                    // For log files, Path holds the folder and not the file, which the delete
                    // after sending relies on.
                    AttachmentColl.Add(new MailAttachment(fi, Path.GetFileName(f), FilePath));
                }


            }
            catch (Exception)
            {
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            Button cmd = sender as Button;
            if (cmd.CommandParameter.ToString() == "Send")
            {
                // Settings are read again at send time. A missing row gives empty values, and
                // GetValueOrDefault turns missing port and SSL values into 0 and false.
                Master_Settings m = Dapper.SqlMapper.Query<ClaimManagementLib.Model.Master_Settings>(Library.DBHelper.Instance.DBFactory, "SELECT * FROM Master_Settings").FirstOrDefault() ?? new Master_Settings();
                string emailserver = m.EmailSMTPServer;
                int emailport = m.EmailPort.GetValueOrDefault();
                bool emailenableSSL = m.EmailEnableSSL.GetValueOrDefault();
                string emailUserName = m.EmailUserName;
                string emailPassword = m.EmailPassword;
                
                if (txtFromEmail.Text.Length == 0)
                {
                    MessageBox.Show("From Email is required", "Message", MessageBoxButton.OK);
                    return;
                }

                  if (txtSubject.Text.Length == 0)
                {
                    MessageBox.Show("Subject is required", "Message");
                    return;
                }
                // Only a completed send deletes files and closes. A failure shows the exception
                // message and leaves the dialog open so the user can retry.
                try
                {
                                      Library.EmailUtility.Email("issue.reports@example.com", txtMessage.Text, txtSubject.Text, txtFromEmail.Text, Environment.UserName, emailserver, emailport, emailenableSSL, emailUserName, emailPassword, AttachmentColl.ToArray());
                    MessageBox.Show("Email sent successfully!!", "Message");


                    try
                    {
                        foreach (MailAttachment f in AttachmentColl)
                        {

                            // Builds each file path as Path plus Filename. Any delete error stops
                            // the remaining deletes without a message, but the window still
                            // closes.
                            File.Delete(@f.Path + "\\" + @f.Filename);

                        }

                    }
                    catch (Exception)
                    {
                         }
                    this.Close();

                }
                catch (Exception ex)
                {

                    MessageBox.Show(@"There was some issue while sending email, verify the Email configuration found on Standard setting screen " + System.Environment.NewLine  + " Message - " + ex.Message, "Sending Email failed");

                }


            }
            if (cmd.CommandParameter.ToString() == "Exit")
            {
                this.Close();
            }
            if (cmd.CommandParameter.ToString() == "AttachFile")
            {
                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.Title = "Select A File";
                ofd.InitialDirectory = "";

                // One filter entry lists all the image, text and Office extensions, so the dialog
                // offers no other file types.
                ofd.Filter = "All Files |*.bmp;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.txt;*.doc;*.docx;*.xls;*.xlsx;*.ppt;*.pptx";


                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)             //if opendialog succeed
                {
                    Byte[] fi = System.IO.File.ReadAllBytes(ofd.FileName);
                    // Here Path stores the chosen file's full name, unlike log entries, so each
                    // added file has its own Tag value for removal.
                    AttachmentColl.Add(new MailAttachment(fi, System.IO.Path.GetFileName(ofd.FileName), ofd.FileName));

                    lstAttachment.ItemsSource = AttachmentColl;
                    lstAttachment.Items.Refresh();
                    this.UpdateLayout();

                }

            }
        }

        private void Button_Click_Attachment_Delete(object sender, RoutedEventArgs e)
        {
            Button cmd = sender as Button;
            // An empty Tag marks an entry that cannot be removed, and it is refused before any
            // confirmation.
            string path = cmd.Tag.ToString();
            if ( cmd.Tag.ToString() =="")
            {
                MessageBox.Show("Logs can not be deleted..", "Message");
                return;
            }

            // No is the default button, so pressing Enter at the prompt keeps the attachment.
            if (MessageBox.Show("Do you want to delete the Attachment?  : " + cmd.CommandParameter.ToString(), "Warning", MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
            {
                return;
            }

            // Removes the first entry whose Path matches the Tag. If none matches, Remove gets
            // null and the list is unchanged.
            AttachmentColl.Remove(AttachmentColl.FirstOrDefault(s => s.Path == path));
    
            lstAttachment.ItemsSource = AttachmentColl;
            lstAttachment.Items.Refresh();
            this.UpdateLayout();

        }
    }


}

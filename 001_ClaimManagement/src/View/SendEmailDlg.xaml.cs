/*
 * A dialog that emails a survey report with attachments. Before showing it, the caller sets
 * AttachmentColl and a SurveyDetailsViewModel as DataContext. On load, the recipient and greeting
 * come from the insurer matched to the claim, and the body lists the claim's details. One click
 * handler then checks the To and Subject fields and passes the message, the SMTP settings and the
 * attachments to EmailUtility, or it adds a file. Attachments with an empty Tag exist only in
 * memory and are shown through a temporary file, while the others are opened from their own path.
 */
using System.CodeDom;
using System.Collections.Generic;
using ClaimManagementLib;
using ClaimManagementLib.Model;
using Claim_Management.Library;
using Claim_Management.Properties;
using Claim_Management.ViewModel;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace Claim_Management.View
{
    /// <summary>
    /// Interaction logic for SendEmailDlg.xaml
    /// </summary>
    public partial class SendEmailDlg : Window
    {
        /// <summary>
        /// Shared with the caller and bound to lstAttachment. It must be non-null, because sending,
        /// viewing, adding and deleting all use it directly.
        /// </summary>
        public List<MailAttachment> AttachmentColl;


        public SendEmailDlg()
        {
            InitializeComponent();
            Loaded += SendEmailDlg_Loaded;
        }

        void SendEmailDlg_Loaded(object sender, RoutedEventArgs e)
        {
            lstAttachment.ItemsSource = AttachmentColl;
            UpdateLayout();
            var InsurerName = "";
            if (this.Vm.Insurers_Masters != null && this.Vm.ClaimDetails != null)
            {
                if (this.Vm.ClaimDetails.Insurers_Id != null)
                {
                    // Matches the insurer by ID. When there is no match, the To field stays as it
                    // was and the greeting name stays empty.
                    var insurer = this.Vm.Insurers_Masters.Where(w => w.ID == this.Vm.ClaimDetails.Insurers_Id).FirstOrDefault();
                    if (insurer != null)
                    {
                        this.txtToEmail.Text = insurer.EmailID;
                        InsurerName = insurer.Name;
                    }
                }
            }
            // InsurerName stays empty when no insurer is found for the claim, so the greeting
            // reads "Dear ,".
            this.txtMessage.Text = "Dear " + InsurerName + ",\r\n\r\n" +
                                   "Please find the attached survey report herewith,\r\n\r\n" +
                                   "Party     :" + this.Vm.ClaimDetails.Party + "\r\n" +
                                   "Policy No :" + this.Vm.ClaimDetails.PolicyNo + "\r\n" +
                                   "Sum Insured :" + this.Vm.ClaimDetails.Sum_Insured + "\r\n" +
                                   "Reference No:" + this.Vm.ClaimDetails.ref_no + "\r\n" +
                                   "\r\n" +
                                   "Regards\r\n" +
                                   this.Vm.MasterSettings.Name;
        }

        public SurveyDetailsViewModel Vm
        {
            get { return (SurveyDetailsViewModel)DataContext; }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var btn = sender as Button;
            // One handler serves three buttons, chosen by their CommandParameter string: "Send",
            // "Exit" and "AttachFile".
            if (btn.CommandParameter.ToString() == "Send")
            {
                if (this.txtToEmail.Text.Length == 0)
                {
                    MessageBox.Show("To Email is requierd", Properties.Resources.Message);
                    return;
                }
                if (this.txtSubject.Text.Length == 0)
                {
                    MessageBox.Show("Subject is requierd", Properties.Resources.Message);
                    return;
                }
                try
                {
                    // EmailPort and EmailEnableSSL are read through .Value. If either has no
                    // value, the exception goes to the catch below and is reported as a failed
                    // send.
                    EmailUtility.Email(txtToEmail.Text, txtMessage.Text, txtSubject.Text, Vm.MasterSettings.mailFrom,
                        Vm.MasterSettings.Name, Vm.MasterSettings.EmailSMTPServer,
                        this.Vm.MasterSettings.EmailPort.Value, this.Vm.MasterSettings.EmailEnableSSL.Value,
                        Vm.MasterSettings.EmailUserName
                        , Vm.MasterSettings.EmailPassword, AttachmentColl.ToArray());
                    MessageBox.Show("Email sent successfully!!", "Message");
                    // The dialog closes only after a successful send. After a failure it stays
                    // open so the user can retry.
                    Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        "There was some issue while sending email " + Environment.NewLine + "Message : " + ex.Message,
                        "Email Send failed");
                }
            }
            if (btn.CommandParameter.ToString() == "Exit")
            {
                Close();
            }
            if (btn.CommandParameter.ToString() == "AttachFile")
            {
                System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
                openFileDialog1.Title = "Select A File";
                openFileDialog1.InitialDirectory = "";
                openFileDialog1.Filter = "All files (*.*)|*.*";
                openFileDialog1.FilterIndex = 1;

                // Process input if the user clicked OK.
                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The whole file is read into memory. Storing its full path gives it a
                    // non-empty Tag, which marks it as deletable and openable from disk.
                    var bytes = File.ReadAllBytes(openFileDialog1.FileName);
                    this.AttachmentColl.Add(new MailAttachment(bytes, Path.GetFileName(openFileDialog1.FileName), openFileDialog1.FileName));
                    // List<T> raises no change notifications, so the list control must be
                    // refreshed by hand after each change.
                    this.lstAttachment.ItemsSource = AttachmentColl;
                    this.lstAttachment.Items.Refresh();
                    this.UpdateLayout();
                }

            }
        }

        private void Button_Attachment_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // An empty Tag marks an in-memory attachment. Its bytes are looked up by the file name
            // passed as CommandParameter and written to a temp file, whose GUID makes each name
            // unique. The file is then opened with the shell's default program for .pdf.
            if (btn.Tag.ToString() == "")
            {
                var tempPath = System.IO.Path.GetTempPath() + "Report" +  Guid.NewGuid().ToString() + ".pdf";
                var bytes = AttachmentColl.FirstOrDefault(s => s.Filename == btn.CommandParameter.ToString()).DataByte;
                File.WriteAllBytes(tempPath, bytes);
                Process.Start(new ProcessStartInfo(tempPath));
            }
            // A non-empty Tag is a file path, which is opened directly.
            if (btn.Tag.ToString().Length > 0)
            {
                Process.Start(new ProcessStartInfo(btn.Tag.ToString()));
            }
        }

        private void Button_Click_Attachment_Delete(object sender, RoutedEventArgs e)
        { 
            var btn = sender as Button;
            var path = btn.Tag.ToString();
            // An empty Tag marks the in-memory survey report, which cannot be removed.
            if (btn.Tag.ToString() == "")
            {
                MessageBox.Show("Survey report can not be deleted..", "Message");
                return;
            }
            // The prompt defaults to No, so only an explicit Yes deletes the attachment.
            if (MessageBox.Show("Do you want to delete the Attachment?  : " + btn.CommandParameter.ToString(), "Warning", MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No) return;
            // Removes the first attachment whose Path matches the button's Tag.
            this.AttachmentColl.Remove(AttachmentColl.FirstOrDefault(s => s.Path == path));
            this.lstAttachment.ItemsSource = AttachmentColl;
            this.lstAttachment.Items.Refresh();
            this.UpdateLayout();
        }



    }
}

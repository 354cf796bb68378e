/*
 * Login dialog that compares the typed password with the password in the MainViewModel's master
 * settings. It allows five wrong attempts before closing with a false result. After a correct
 * password it sets a true result, hides itself, and shows a licence warning if the expiry date has
 * passed or is less than 100 days away.
 */
using Claim_Management.Library;
using Claim_Management.Properties;
using Claim_Management.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;


namespace Claim_Management.View
{
    public partial class PasswordDlg : Window
    {
        public PasswordDlg()
        {
            InitializeComponent();
            // Counts failed attempts for the life of this window. An empty password does not
            // count.
            RetryCount = 0;
        }

        public int RetryCount { get; set; }

        public MainViewModel Vm
        {
            get { return (MainViewModel)DataContext; }
        }

        void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            ValidatePassword();
        }

        void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        void txtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab is handled here as well as Return, so moving out of the box also checks the
            // password.
            if ((e.Key == Key.Return) || (e.Key == Key.Tab))
                ValidatePassword();
        }

        void ValidatePassword()
        {
            if (txtPassword.Password.Length == 0)
                return;
            UiServices.SetBusyState();
            // Settings are loaded on the first attempt only and reused for later retries.
            if (Vm.MasterSettings == null)
                Vm.LoadContent();

            // Both values are trimmed, so leading and trailing spaces never cause a mismatch.
            if (Vm.MasterSettings.Password.Trim() != txtPassword.Password.Trim())
            {
                MessageBox.Show(Properties.Resources.InvalidPassword, Properties.Resources.Message, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                RetryCount++;
                // The count goes up before this test, so the fifth wrong password closes the
                // dialog with a false result.
                if (RetryCount >= 5)
                {
                    MessageBox.Show(Properties.Resources.MaxPasswordAttemptExceeded, Properties.Resources.Message, MessageBoxButton.OK, MessageBoxImage.Hand);                    
                    this.DialogResult = false;
                    this.Close();
                    return;
                }
                txtPassword.SelectAll();
                txtPassword.Focus();
            }
            else
            {
                this.DialogResult = true;
                // Hidden before the licence messages so the login window is not shown behind them.
                // The result is already true, so a licence warning does not refuse the login.
                this.Hide();


               
                if (Vm.MasterSettings.Licence_Expire_Date != null)
                {
                    if (((DateTime)Vm.MasterSettings.Licence_Expire_Date).CompareTo(DateTime.Today)<0 )
                    {
                         MessageBox.Show(Properties.Resources.Licence_is_expired, Properties.Resources.Message, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                    }
                    // the licence will be expiring in the next 100 days
                  if (((DateTime)Vm.MasterSettings.Licence_Expire_Date).CompareTo(DateTime.Today)>0 )
                    {
                        // The day count is the whole days between today and the expiry date. An
                        // expiry 30 days ahead shows 30, and one 100 or more days ahead shows
                        // nothing.
                        if ( ((DateTime)Vm.MasterSettings.Licence_Expire_Date).CompareTo(DateTime.Today.AddDays(100)) <0 )
                        {
                            MessageBox.Show(string.Format(Properties.Resources.Licence_expiring_on, ((DateTime)Vm.MasterSettings.Licence_Expire_Date).Date.ToShortDateString(), (   ((DateTime)Vm.MasterSettings.Licence_Expire_Date) - DateTime.Today).TotalDays.ToString()), Properties.Resources.Message, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }


                 }
                 

                
                this.Close();
            }
        }
    }
}

/*
 * Shows the registration state and lets the user either register or upgrade. On load, a registered
 * copy shows the program version and registered name, and the apply button becomes an upgrade
 * trigger. A trial copy shows a trial label and contact text instead. The apply button then either
 * registers with the entered code or starts the auto-updater.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Claim_Management.ViewModel;
using System.Reflection;
using System.Configuration;
using AutoUpdaterDotNET;

namespace Claim_Management.View
{
    /// <summary>
    /// Interaction logic for AboutUSDlg.xaml
    /// </summary>
    public partial class AboutUSDlg : Window
    {
        public AboutUSDlg()
        {
            InitializeComponent();
            Loaded += AboutUSDlg_Loaded;
        }

        void AboutUSDlg_Loaded(object sender, RoutedEventArgs e)
        {
            if (Vm.isRegistered())
            {
                // The version comes from the entry assembly and prints in its four-part
                // major.minor.build.revision form.
                Version CMSVersion = Assembly.GetEntryAssembly().GetName().Version;
                btnApply.Content = "Upgrade";
                lblCodeRegister.Content = "CMS Ver " + CMSVersion.ToString();
                // The code box is hidden because a registered copy has nothing to enter.
                txtCode.Visibility = Visibility.Collapsed;
                lblRegisteredName.Text = Vm.MasterSettings.Name;
            }
            else
            {
                lblRegisterType.Content = "Trial Software";
                lblRegisteredName.Text = "Contact support@vendor.example for register code";
            }
           
        }

        public MainViewModel Vm
        {
            get { return (MainViewModel)this.DataContext; }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            if (!Vm.isRegistered())
            {
                // Surrounding spaces are trimmed from the code. Success is judged by calling
                // isRegistered again afterwards, not by a return value.
                Vm.RegisterApp(txtCode.Text.Trim());
                if (Vm.isRegistered())
                {
                    MessageBox.Show("Registered successfully!!", "Message");
                    this.Close();
                }
                else
                {
                    MessageBox.Show("Invalid code, Registration failed", "Message");
                    txtCode.Focus();
                }
            }
            else
            {
                UiServices.SetBusyState();
                // The update feed address comes from the UpgradeURL application setting.
                AutoUpdater.Start(ConfigurationManager.AppSettings["UpgradeURL"].ToString(), "Motor Survey Plus");

            }
        }
    }
}

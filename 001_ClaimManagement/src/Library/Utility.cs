/*
 * Checks in the background whether a newer build of the running application has been published
 * and, if so, shows a tray balloon that launches the updater. LoginBackgroundTasks starts a task
 * that calls CheckVersionFound on the shared instance. That method does nothing when
 * IsTrialVersion is set or when a registry remind-later time is still in the future. Otherwise it
 * fetches the published version through GetVersion from the UpgradeURL app setting and compares it
 * with the entry assembly's version. The notification is built on the WPF dispatcher, and clicking
 * it calls StartAutoUpdater.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Globalization;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ClaimManagementLib.Model;

namespace Claim_Management.Library
{
    public class Utility
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards.
        /// </summary>
        private static Utility instance = null;

        /// <summary>
        /// Private, so Instance is the only way to obtain an object.
        /// </summary>
        private Utility() { }

        public static Utility Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Utility();
                }
                return instance;
            }
        }
        /// <summary>
        /// When true, CheckVersionFound returns at once and no version request is made.
        /// </summary>
        public bool IsTrialVersion { get; set; }

        /// <summary>
        /// Every exception in the body is caught, so a failed check ends quietly instead of
        /// faulting the background task.
        /// </summary>
        public void CheckVersionFound()
        {
            if (IsTrialVersion) { return; }
            try
            {
                Assembly assembly = Assembly.GetEntryAssembly();

                AssemblyCompanyAttribute assemblyCompanyAttribute = (AssemblyCompanyAttribute)GetAttribute(assembly, typeof(AssemblyCompanyAttribute));
                AssemblyTitleAttribute assemblyTitleAttribute = (AssemblyTitleAttribute)GetAttribute(assembly, typeof(AssemblyTitleAttribute));

                // Falls back to the assembly's simple name when no title attribute is present.
                String appName = assemblyTitleAttribute != null ? assemblyTitleAttribute.Title : assembly.GetName().Name;
                String companyName = assemblyCompanyAttribute != null ? assemblyCompanyAttribute.Company : "";

                // With company X and title Y the key is Software\X\Y\AutoUpdater; with no company
                // it is Software\Y\AutoUpdater.
                String regPath = !string.IsNullOrEmpty(companyName) ? String.Format(@"Software\{0}\{1}\AutoUpdater", companyName, appName) : //new style
                    String.Format(@"Software\{0}\AutoUpdater", appName); //old style

                RegistryKey updateKey = Registry.CurrentUser.OpenSubKey(regPath);
                if (updateKey != null)
                {
                    String remindLaterName = "remindlater";
                    object remindLaterValue = updateKey.GetValue(remindLaterName);
                    if (remindLaterValue != null)
                    {
                        // Parsed with en-US culture, so the stored text is read month-first
                        // regardless of the user's locale.
                        DateTime RemindLater = Convert.ToDateTime(remindLaterValue.ToString(), CultureInfo.CreateSpecificCulture("en-US"));
                        // A remind-later time still ahead of now skips the check; the key is
                        // closed on both paths.
                        if (DateTime.Compare(DateTime.Now, RemindLater) < 0)
                        {
                            updateKey.Close();
                            return;
                        }
                    }
                    updateKey.Close();
                }

                Version InstalledVersion = assembly.GetName().Version;
                // A missing UpgradeURL setting throws here and is caught below, ending the check.
                String CurrentVersionStr = GetVersion(ConfigurationManager.AppSettings["UpgradeURL"].ToString());

                // GetVersion returns an empty string when the request fails, which means no
                // notification.
                if (CurrentVersionStr.Length > 0)
                {

                    Version CurrentVersion = new Version(CurrentVersionStr);

                    if (CurrentVersion > InstalledVersion)
                    {
                        // The check runs on a pool thread, so the WPF controls must be created
                        // through the application dispatcher.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            var tbi = new View.CustomControl.UCTNotificationWindow
                            {
                                BalloonText = "Upgrade Motor Survey Plus",
                                BalloonTextDescription = String.Format("An update to Motor survey plus {0} is available!, click here to see What's New", CurrentVersion.ToString())
                            };

                            var taskbarIcon = new Hardcodet.Wpf.TaskbarNotification.TaskbarIcon()
                            {
                                Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Images/ClaimManagement.ico")).Stream),
                                ToolTipText = String.Format("An update to Motor survey plus {0} is available!, click here to see What's New", CurrentVersion.ToString())
                            };
                            // The balloon body, left and right tray clicks and a balloon-tip click
                            // all start the updater the same way.
                            tbi.MouseDown += (sender, e) =>
                            {
                                StartAutoUpdater();
                            };

                            taskbarIcon.TrayLeftMouseDown += (senderTP, eTp) =>
                            {
                                StartAutoUpdater();
                            };

                            taskbarIcon.TrayRightMouseDown += (senderTP, eTp) =>
                            {
                                StartAutoUpdater();
                            };

                            taskbarIcon.TrayBalloonTipClicked += (senderTP, eTp) =>
                            {
                                StartAutoUpdater();
                            };

                            // The balloon slides in and closes after 15000 ms.
                            taskbarIcon.ShowCustomBalloon(tbi, PopupAnimation.Slide, 15000);
                        }));
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        private void StartAutoUpdater()
        {
            UiServices.SetBusyState();
            // Uses the same UpgradeURL as the version check, without the getVersion query.
            AutoUpdaterDotNET.AutoUpdater.Start(System.Configuration.ConfigurationManager.AppSettings["UpgradeURL"].ToString(), "Motor Survey Plus");
        }

        /// <summary>
        /// Returns the first matching attribute declared on the assembly itself, or null if there
        /// is none.
        /// </summary>
        private Attribute GetAttribute(Assembly assembly, Type attributeType)
        {
            object[] attributes = assembly.GetCustomAttributes(attributeType, false);
            if (attributes.Length == 0)
            {
                return null;
            }
            return (Attribute)attributes[0];
        }

        public String GetVersion(string AppCastURL)
        {
            // The whole response body is returned as the version text.
            System.Net.WebRequest webRequest = System.Net.WebRequest.Create(AppCastURL + "?getVersion=true");
            // NoCacheNoStore forces a fresh fetch on every check.
            webRequest.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
            System.Net.WebResponse webResponse;
            try
            {
                webResponse = webRequest.GetResponse();
            }
            catch (Exception)
            {
                // Only the request is guarded here; read errors reach the caller's catch.
                return "";
            }
            string version;
            // Disposes both the response and the reader.
            using (webResponse)
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                version = reader.ReadToEnd();
            return version;
        }


        public void LoginBackgroundTasks()
        {
            // Started without waiting, so the caller continues while the check runs.
            Task t1 = new Task((obj) =>
            {
                Instance.CheckVersionFound();
            }, "StartBackgroundTasks");
            t1.Start();
        }
    }
}

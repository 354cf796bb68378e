// Small replacement for the AutoUpdater.NET package (not served here). It reads the appcast,
// <item><version>x.y.z.w</version><url>download address</url></item>, and when that version is
// newer than the running program asks the user and opens the download address. A server that
// can't be reached is reported in a message, not thrown to the caller.
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static void Start(string appCast, string appTitle)
        {
            XElement item;
            try
            {
                using (var client = new WebClient())
                {
                    item = XDocument.Parse(client.DownloadString(appCast)).Root;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("There is a problem reaching the update server: " + ex.Message, appTitle);
                return;
            }
            if (item.Name.LocalName != "item")
                item = item.Element("item");
            var version = new Version(item.Element("version").Value.Trim());
            string url = item.Element("url").Value.Trim();
            var running = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            if (version <= running)
            {
                MessageBox.Show("You are using the latest version of " + appTitle + ".", appTitle);
                return;
            }
            if (MessageBox.Show(string.Format("{0} {1} is available. You are using version {2}. Do you want to download it now?", appTitle, version, running),
                    appTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
            {
                Process.Start(new ProcessStartInfo(url));
            }
        }
    }
}

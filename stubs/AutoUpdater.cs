// Stand-in for AutoUpdater.NET (NuGet package Autoupdater.NET.Official, not served here), with only the members that
// frmMain calls: Start reads the appcast (<item><version/><url/></item>) at an http or file address and, when its
// version is newer than that of the program that calls it, asks the user and opens or downloads and starts <url>.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static bool LetUserSelectRemindLater { get; set; }
        public static bool OpenDownloadPage { get; set; }
        public static CultureInfo CurrentCulture { get; set; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Start(string appCast)
        {
            // Compares with the version of the assembly that calls Start, while AutoUpdater.NET,
            // given no assembly, takes that of the entry assembly.
            Version versioneInstallata = Assembly.GetCallingAssembly().GetName().Version;
            SynchronizationContext contesto = SynchronizationContext.Current ?? new SynchronizationContext();
            ThreadPool.QueueUserWorkItem(delegate
            {
                Version versione;
                string url;
                try
                {
                    XmlDocument documento = new XmlDocument();
                    using (WebClient client = new WebClient())
                    {
                        documento.LoadXml(client.DownloadString(appCast));
                    }
                    versione = new Version(documento.SelectSingleNode("item/version").InnerText.Trim());
                    url = documento.SelectSingleNode("item/url").InnerText.Trim();
                }
                catch (Exception)
                {
                    return;
                }
                if (versione > versioneInstallata)
                {
                    contesto.Post(delegate { ChiediAggiornamento(versione, url); }, null);
                }
            });
        }
        private static void ChiediAggiornamento(Version versione, string url)
        {
            bool italiano = CurrentCulture != null && CurrentCulture.TwoLetterISOLanguageName == "it";
            string domanda = italiano ? "È disponibile la versione " + versione + ". Vuoi aggiornare ora?" : "Version " + versione + " is available. Do you want to update now?";
            // Asks with a plain message box, where AutoUpdater.NET shows its own update window.
            if (MessageBox.Show(domanda, italiano ? "Aggiornamento disponibile" : "Update available", LetUserSelectRemindLater ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            try
            {
                if (OpenDownloadPage)
                {
                    Process.Start(url);
                    return;
                }
                string file = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(url).LocalPath));
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, file);
                }
                Process.Start(file);
                Application.Exit();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, italiano ? "Aggiornamento non riuscito" : "Update failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}

/*
 * Base for the UI tests: Avvia points the settings at folders of a temporary folder, shows frmMain
 * and waits until it hides itself. Tests then pump messages with Attendi or Pompa, read private
 * fields through Campo and answer message boxes with Rispondi. Parallel runs are off, since each
 * test changes the shared Settings.Default.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DranoRel.Properties;
using Xunit;
[assembly: CollectionBehavior(DisableTestParallelization = true)]
namespace DranoRel.Tests
{
    // Starts frmMain as Program does, on folders of a temporary folder, and pumps its messages while a test waits.
    public abstract class Avvio : IDisposable
    {
        /// <summary>
        /// A new folder per test, since xunit builds a class instance for each test; Dispose
        /// deletes it.
        /// </summary>
        protected readonly string cartella = Path.Combine(Path.GetTempPath(), "DranoRelTest" + Guid.NewGuid().ToString("N"));
        protected frmMain form;
        protected void Avvia(string operazione)
        {
            // Only the pdf folder is made here; the others are left for frmMain or the tests.
            Settings.Default.PathFilePDF = Directory.CreateDirectory(Path.Combine(this.cartella, "pdf")).FullName;
            Settings.Default.PathFileTelematici = Path.Combine(this.cartella, "telematici");
            Settings.Default.PathFileMessaggi = Path.Combine(this.cartella, "messaggi");
            Settings.Default.PathFatturaElettronica = Path.Combine(this.cartella, "fatturaelettronica");
            Settings.Default.Operazione = operazione;
            Settings.Default.EsecuzioneAutomatica = false;
            // Until a test writes this file, an update check can't read it and asks nothing.
            Settings.Default.UrlAggiornamenti = new Uri(Path.Combine(this.cartella, "DranoRel.xml")).AbsoluteUri;
            // Posts to the current context, such as the stub's update question, then run on this
            // thread while messages are pumped.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            this.form = new frmMain();
            this.form.Show();
            Attendi(() => !this.form.Visible);
        }
        protected static void Attendi(Func<bool> condizione)
        {
            // Pumping lets timers, watcher events and posts run. The condition is evaluated again
            // on each pass, side effects included, and a timeout fails the Assert.
            DateTime fine = DateTime.Now.AddSeconds(20);
            while (!condizione() && DateTime.Now < fine)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(condizione());
        }
        protected static void Pompa(double secondi)
        {
            DateTime fine = DateTime.Now.AddSeconds(secondi);
            while (DateTime.Now < fine)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
        protected T Campo<T>(string nome)
        {
            return (T)typeof(frmMain).GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.form);
        }
        protected string Balloon
        {
            get { return this.Campo<NotifyIcon>("notifyIcon").BalloonTipText; }
            set { this.Campo<NotifyIcon>("notifyIcon").BalloonTipText = value; }
        }
        // Answers the next message box with the button named, and gives back its caption and text.
        protected string[] Rispondi(string bottone)
        {
            string[] domanda = new string[2];
            // A forms timer ticks only while messages are pumped, as the modal loop of
            // MessageBox.Show does, so it finds the dialog while the caller waits in Show.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += delegate
            {
                Form dialogo = null;
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Modal)
                    {
                        dialogo = f;
                    }
                }
                if (dialogo == null)
                {
                    return;
                }
                timer.Stop();
                domanda[0] = dialogo.Text;
                domanda[1] = (string)dialogo.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialogo);
                foreach (Control c in dialogo.Controls)
                {
                    // Matched by exact caption; with no match the dialog stays open, and the timer
                    // is already stopped.
                    if (c.Text == bottone)
                    {
                        ((Button)c).PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
            return domanda;
        }
        public void Dispose()
        {
            this.form.Dispose();
            Directory.Delete(this.cartella, true);
        }
    }
}

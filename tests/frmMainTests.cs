/*
 * Tests frmMain's own behaviour through its private controls: startup, the options panel, the
 * auto-start shortcut, the update check and the exit confirmation. Rispondi is set before the
 * action that shows a message box, since that action waits until the box closes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DranoRel.Properties;
using Xunit;
namespace DranoRel.Tests
{
    public class frmMainTests : Avvio
    {
        /// <summary>
        /// The IWshRuntimeLibrary stub saves the shortcut here as plain text lines, which the
        /// auto-start test reads.
        /// </summary>
        private static readonly string Collegamento = Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\DranoRel.lnk";
        /// <summary>
        /// Deleted before startup, so finding it shows the start wrote it; it is expected to stay
        /// after an exit answered No.
        /// </summary>
        private static readonly string FileAvviato = Path.GetDirectoryName(Application.ExecutablePath) + "\\VelbeZaSyncStarted.gb";
        [Fact]
        public void AvvioNascondeIlPannelloCreaLeCartelleEMostraLOperazione()
        {
            System.IO.File.Delete(FileAvviato);
            this.Avvia("1");
            Assert.True(System.IO.File.Exists(FileAvviato));
            Assert.True(Directory.Exists(Settings.Default.PathFileMessaggi));
            Assert.True(Directory.Exists(Settings.Default.PathFatturaElettronica));
            Assert.True(this.Campo<RadioButton>("rbStampa").Checked);
            Assert.False(this.Campo<RadioButton>("rbApri").Checked);
            Assert.Equal("ver. 1.0.0.10", this.Campo<Label>("lblVersione").Text);
            Assert.Equal("Servizio VelbeZaService avviato.", this.Balloon);
        }
        [Fact]
        public void OkSalvaLOperazioneSceltaENascondeIlPannello()
        {
            this.Avvia("0");
            this.Campo<ToolStripMenuItem>("opzioniToolStripMenuItem").PerformClick();
            Assert.True(this.form.Visible);
            this.Campo<RadioButton>("rbStampa").Checked = true;
            this.Campo<Button>("cmdOk").PerformClick();
            Assert.Equal("1", Settings.Default.Operazione);
            Assert.False(this.form.Visible);
            this.Campo<ToolStripMenuItem>("opzioniToolStripMenuItem").PerformClick();
            this.Campo<RadioButton>("rbApri").Checked = true;
            this.Campo<Button>("cmdOk").PerformClick();
            Assert.Equal("0", Settings.Default.Operazione);
        }
        [Fact]
        public void EsecuzioneAutomaticaScriveERimuoveIlCollegamento()
        {
            this.Avvia("0");
            CheckBox chk = this.Campo<CheckBox>("chkEsecuzioneAutomatica");
            chk.Checked = true;
            Assert.Contains("TargetPath=" + Application.ExecutablePath, System.IO.File.ReadAllLines(Collegamento));
            // Setting Checked raises the handler at once; its question, answered No, is expected
            // to keep both the box and the shortcut.
            this.Rispondi("No");
            chk.Checked = false;
            Assert.True(chk.Checked);
            Assert.True(System.IO.File.Exists(Collegamento));
            // Answered Yes, the setting is saved false and the shortcut is removed.
            this.Rispondi("Yes");
            chk.Checked = false;
            Assert.False(Settings.Default.EsecuzioneAutomatica);
            Assert.False(System.IO.File.Exists(Collegamento));
        }
        [Fact]
        public void ControlloAggiornamentiChiedeSoloPerUnaVersioneNuova()
        {
            this.Avvia("0");
            // One Rispondi serves both checks: with an equal version no box opens, so domanda
            // stays empty and the timer waits for the second check.
            string[] domanda = this.Rispondi("No");
            System.IO.File.WriteAllText(Path.Combine(this.cartella, "DranoRel.xml"), "<item><version>1.0.0.10</version><url>file:///nessuno.exe</url></item>");
            this.Campo<ToolStripMenuItem>("controllaAggiornamentiToolStripMenuItem").PerformClick();
            Pompa(2);
            Assert.Null(domanda[0]);
            System.IO.File.WriteAllText(Path.Combine(this.cartella, "DranoRel.xml"), "<item><version>1.0.0.11</version><url>file:///nessuno.exe</url></item>");
            this.Campo<ToolStripMenuItem>("controllaAggiornamentiToolStripMenuItem").PerformClick();
            Attendi(() => domanda[1] != null);
            Assert.Contains("1.0.0.11", domanda[1]);
            // Answering No must leave the form running.
            Assert.False(this.form.IsDisposed);
        }
        [Fact]
        public void EsciChiedeConferma()
        {
            this.Avvia("0");
            // Answering No keeps the program running: the marker file and the tray icon stay.
            string[] domanda = this.Rispondi("No");
            this.Campo<ToolStripMenuItem>("esciToolStripMenuItem").PerformClick();
            Assert.Equal("Uscita", domanda[0]);
            Assert.True(System.IO.File.Exists(FileAvviato));
            Assert.True(this.Campo<NotifyIcon>("notifyIcon").Visible);
        }
    }
}

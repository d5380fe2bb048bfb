/*
 * Tests how frmMain handles files written into its folders: each test writes a file with Scrivi
 * and waits with Attendi for the deletion, balloon text or copy that the handling leaves. The
 * message tests cover links, folders, the Meeting-TV copy and unknown messages. Another test
 * checks that Operazione picks opening or printing of a PDF. One test checks Watcher's
 * once-per-path list and AzzeraListaFileNotificati, and the last checks Utils.IsFileReady and a
 * file with no extension.
 */
using System;
using System.Diagnostics;
using System.IO;
using DranoRel.Properties;
using Xunit;
namespace DranoRel.Tests
{
    public class WatcherTests : Avvio
    {
        private string Scrivi(string cartella, string nome, string testo)
        {
            string file = Path.Combine(cartella, nome);
            System.IO.File.WriteAllText(file, testo);
            return file;
        }
        [Fact]
        public void MessaggiAprilinkEApricartellaSonoEseguitiEEliminati()
        {
            this.Avvia("0");
            // Console output is captured: the non-link message is expected to be deleted with
            // nothing written, and the www link to write text containing Process.Start.
            StringWriter console = new StringWriter();
            Console.SetOut(console);
            try
            {
                string nonLink = this.Scrivi(Settings.Default.PathFileMessaggi, "APRILINK1.msg", "ftp://esempio");
                Attendi(() => !System.IO.File.Exists(nonLink));
                Assert.Equal("", console.ToString());
                string link = this.Scrivi(Settings.Default.PathFileMessaggi, "APRILINK2.msg", "www.esempio.it");
                Attendi(() => !System.IO.File.Exists(link));
                Assert.Contains("Process.Start", console.ToString());
            }
            finally
            {
                // Restores output to the real stdout, so later writes don't go to the
                // StringWriter.
                Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            }
            // The message holds the path of the test's temporary folder.
            string cartella = this.Scrivi(Settings.Default.PathFileMessaggi, "APRICARTELLA1.msg", this.cartella);
            Attendi(() => !System.IO.File.Exists(cartella));
            Assert.Equal("Apertura cartella in corso..", this.Balloon);
            // An unknown message is deleted too, and another file in the folder is handed on once, not at each tick.
            string altro = this.Scrivi(Settings.Default.PathFileMessaggi, "ALTRO.msg", "");
            Attendi(() => !System.IO.File.Exists(altro));
            // Cleared so that the same text, written again, shows a new notification.
            this.Balloon = "";
            this.Scrivi(Settings.Default.PathFileMessaggi, "nota.txt", "");
            Attendi(() => this.Balloon == "Apertura cartella in corso..");
            this.Balloon = "";
            Pompa(6);
            Assert.Equal("", this.Balloon);
        }
        [Fact]
        public void MessaggioMeetingTvCopiaIlProgrammaColNomeDelMessaggio()
        {
            // Relative paths such as c:/velbeza/prog then land in the temporary folder and are
            // deleted with it; the old directory is restored in finally.
            string lavoro = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Directory.CreateDirectory(this.cartella).FullName;
            try
            {
                // Mono's File.Exists takes c:\velbeza\prog\x as one file name, File.Copy as c:/velbeza/prog/x: a link joins the two.
                Directory.CreateDirectory("c:/velbeza/prog");
                System.IO.File.WriteAllText("c:/velbeza/prog/Meeting-TV.exe", "programma");
                Process.Start("ln", "-s c:/velbeza/prog/Meeting-TV.exe 'c:\\velbeza\\prog\\Meeting-TV.exe'").WaitForExit();
                this.Avvia("0");
                this.Scrivi(Settings.Default.PathFileMessaggi, "MEETING-TV-Prova.msg", "");
                // The program is expected to be copied under the message's name, MEETING-TV-Prova,
                // with .exe.
                Attendi(() => System.IO.File.Exists("c:/velbeza/prog/MEETING-TV-Prova.exe"));
                Assert.Equal("programma", System.IO.File.ReadAllText("c:/velbeza/prog/MEETING-TV-Prova.exe"));
            }
            finally
            {
                Environment.CurrentDirectory = lavoro;
            }
        }
        [Fact]
        public void PdfApertoOStampatoSecondoLOperazione()
        {
            this.Avvia("0");
            this.Scrivi(Settings.Default.PathFilePDF, "a.pdf", "%PDF");
            Attendi(() => this.Balloon == "Apertura PDF in corso..");
            // Operazione changes between files with no restart: "0" is expected to open, "1" to
            // print.
            Settings.Default.Operazione = "1";
            this.Scrivi(Settings.Default.PathFilePDF, "b.pdf", "%PDF");
            Attendi(() => this.Balloon == "Stampa PDF in corso..");
        }
        [Fact]
        public void OgniFileUnaVoltaFinoAdAzzeraEUnaCartellaNuovaDopoResetta()
        {
            this.Avvia("0");
            Directory.CreateDirectory(Settings.Default.PathFileTelematici);
            // The folder is watched from the next Resetta, at a tick of timer1: the file is written until it is handed on.
            string file = Path.Combine(Settings.Default.PathFileTelematici, "f24.html");
            Attendi(() =>
            {
                System.IO.File.WriteAllText(file, "<html/>");
                return this.Balloon == "Apertura HTML in corso..";
            });
            this.Balloon = "";
            // An append raises Changed on a path already in Watcher's list, so nothing new is
            // expected within 1.5 seconds.
            System.IO.File.AppendAllText(file, "<p/>");
            Pompa(1.5);
            Assert.Equal("", this.Balloon);
            // Clearing the list of the telematici watcher lets the same path be handed on again.
            this.Campo<Watcher>("controllaTelematici").AzzeraListaFileNotificati();
            System.IO.File.AppendAllText(file, "<p/>");
            Attendi(() => this.Balloon == "Apertura HTML in corso..");
        }
        [Fact]
        public void IsFileReadyEFileSenzaEstensione()
        {
            this.Avvia("0");
            // Written in the temporary root, not in one of the folders set in Avvia.
            string file = this.Scrivi(this.cartella, "occupato.xml", "");
            // Held open with sharing denied, the file can't be opened again, so IsFileReady gives
            // false; once closed, it gives true.
            using (System.IO.File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.False(Utils.IsFileReady(file));
            }
            Assert.True(Utils.IsFileReady(file));
            this.Balloon = "";
            // A file with no extension is expected to give no notification.
            this.form.ElaboraFile(this.Scrivi(this.cartella, "senzaestensione", ""));
            Assert.Equal("", this.Balloon);
        }
    }
}

/*
 * Runs as a tray form that hands folder paths to four Watcher objects and acts on files that
 * appear there. A PDF is opened or printed according to the saved Operazione setting. HTML is
 * opened. A .MSG command file starts a program, a web page or an Explorer window. Any other file
 * is shown selected in Explorer. frmMain_Load starts the watchers, loads the option controls from
 * Settings.Default and syncs the Startup shortcut, and then a five-second timer rescans the
 * message folder, clears the watchers' notified lists and reruns the update check.
 */
using AutoUpdaterDotNET;
using IWshRuntimeLibrary;
using DranoRel.Properties;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace DranoRel
{
    /// <summary>
    /// Settings.Default is the state shared between this options panel and ElaboraFile: Operazione
    /// decides open versus print, and EsecuzioneAutomatica drives the Startup shortcut.
    /// </summary>
    public class frmMain : Form
    {
        private IContainer components = null;
        private NotifyIcon notifyIcon;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem opzioniToolStripMenuItem;
        private ToolStripMenuItem esciToolStripMenuItem;
        private GroupBox groupBox1;
        private RadioButton rbStampa;
        private RadioButton rbApri;
        private PictureBox pictureBox1;
        private Button cmdOk;
        private GroupBox groupBox2;
        private CheckBox chkEsecuzioneAutomatica;
        private Label label1;
        private Label lblVersione;
        private ToolStripMenuItem controllaAggiornamentiToolStripMenuItem;
        private Timer timer1;
        /// <summary>
        /// Counts timer ticks since the watchers' notified lists were last cleared; timer1_Tick
        /// resets it to 0 when it passes 10.
        /// </summary>
        private int contaTimer = 0;
        /// <summary>
        /// Counts timer ticks since the last periodic update check; timer1_Tick resets it to 0 when
        /// it passes 500.
        /// </summary>
        private int contaUpdate = 0;
        /// <summary>
        /// Native call used after starting a process to bring its main window in front of other
        /// windows.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The form starts minimized with no taskbar button and no control box, so it is reached
        /// only from the tray icon's menu or a double-click on the icon. timer1 is enabled here
        /// with a 5000 ms interval, so it starts ticking as soon as the form is created.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.opzioniToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.controllaAggiornamentiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.esciToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbStampa = new System.Windows.Forms.RadioButton();
            this.rbApri = new System.Windows.Forms.RadioButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.cmdOk = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkEsecuzioneAutomatica = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblVersione = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            this.notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon.BalloonTipText = "Nuova stampa";
            this.notifyIcon.BalloonTipTitle = "VelbeZaService";
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "notifyIcon1";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.opzioniToolStripMenuItem,
            this.controllaAggiornamentiToolStripMenuItem,
            this.esciToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(211, 70);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // opzioniToolStripMenuItem
            // 
            this.opzioniToolStripMenuItem.Name = "opzioniToolStripMenuItem";
            this.opzioniToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.opzioniToolStripMenuItem.Text = "Opzioni..";
            this.opzioniToolStripMenuItem.Click += new System.EventHandler(this.opzioniToolStripMenuItem_Click);
            // 
            // controllaAggiornamentiToolStripMenuItem
            // 
            this.controllaAggiornamentiToolStripMenuItem.Name = "controllaAggiornamentiToolStripMenuItem";
            this.controllaAggiornamentiToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.controllaAggiornamentiToolStripMenuItem.Text = "Controlla aggiornamenti..";
            this.controllaAggiornamentiToolStripMenuItem.Click += new System.EventHandler(this.controllaAggiornamentiToolStripMenuItem_Click);
            // 
            // esciToolStripMenuItem
            // 
            this.esciToolStripMenuItem.Name = "esciToolStripMenuItem";
            this.esciToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
            this.esciToolStripMenuItem.Text = "Esci";
            this.esciToolStripMenuItem.Click += new System.EventHandler(this.esciToolStripMenuItem_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbStampa);
            this.groupBox1.Controls.Add(this.rbApri);
            this.groupBox1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(73, 15);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(482, 120);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Operazione da effettuare per i nuovi file PDF creati su VelbeZa";
            // 
            // rbStampa
            // 
            this.rbStampa.AutoSize = true;
            this.rbStampa.Location = new System.Drawing.Point(20, 78);
            this.rbStampa.Name = "rbStampa";
            this.rbStampa.Size = new System.Drawing.Size(306, 20);
            this.rbStampa.TabIndex = 1;
            this.rbStampa.TabStop = true;
            this.rbStampa.Text = "Stampa il file con la stampante predefinita";
            this.rbStampa.UseVisualStyleBackColor = true;
            // 
            // rbApri
            // 
            this.rbApri.AutoSize = true;
            this.rbApri.Location = new System.Drawing.Point(20, 35);
            this.rbApri.Name = "rbApri";
            this.rbApri.Size = new System.Drawing.Size(86, 20);
            this.rbApri.TabIndex = 0;
            this.rbApri.TabStop = true;
            this.rbApri.Text = "Apri il file";
            this.rbApri.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(54, 52);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // cmdOk
            // 
            this.cmdOk.Location = new System.Drawing.Point(442, 275);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(113, 27);
            this.cmdOk.TabIndex = 3;
            this.cmdOk.Text = "Ok";
            this.cmdOk.UseVisualStyleBackColor = true;
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.chkEsecuzioneAutomatica);
            this.groupBox2.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox2.Location = new System.Drawing.Point(74, 202);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox2.Size = new System.Drawing.Size(481, 63);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Esecuzione automatica";
            // 
            // chkEsecuzioneAutomatica
            // 
            this.chkEsecuzioneAutomatica.AutoSize = true;
            this.chkEsecuzioneAutomatica.Location = new System.Drawing.Point(19, 23);
            this.chkEsecuzioneAutomatica.Name = "chkEsecuzioneAutomatica";
            this.chkEsecuzioneAutomatica.Size = new System.Drawing.Size(305, 20);
            this.chkEsecuzioneAutomatica.TabIndex = 0;
            this.chkEsecuzioneAutomatica.Text = "Esegui il programma all\'avvio del computer";
            this.chkEsecuzioneAutomatica.UseVisualStyleBackColor = true;
            this.chkEsecuzioneAutomatica.CheckedChanged += new System.EventHandler(this.chkEsecuzioneAutomatica_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(70, 148);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(484, 41);
            this.label1.TabIndex = 5;
            this.label1.Text = "NB: Per gli altri output creati su VelbeZa (ad es. file telematici, file DOC o XL" +
    "S) verrà aperta automaticamente la cartella in esplora risorse";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // lblVersione
            // 
            this.lblVersione.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblVersione.AutoSize = true;
            this.lblVersione.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVersione.Location = new System.Drawing.Point(9, 289);
            this.lblVersione.Name = "lblVersione";
            this.lblVersione.Size = new System.Drawing.Size(81, 13);
            this.lblVersione.TabIndex = 6;
            this.lblVersione.Text = "ver. 1.0.0.10";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 5000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(568, 314);
            this.ControlBox = false;
            this.Controls.Add(this.lblVersione);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cmdOk);
            this.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VelbeZaService - Pannello di controllo";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.contextMenuStrip.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// Each Watcher gets one folder from Settings in frmMain_Load, and each is reset on every
        /// timer tick.
        /// </summary>
        Watcher controllaPDF = new Watcher();
        Watcher controllaTelematici = new Watcher();
        Watcher controllaMessaggi = new Watcher();
        Watcher controllaFatturaElettronica = new Watcher();
        public frmMain()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Counters are incremented before they are tested, so the lists are cleared on every 11th
        /// tick (about 55 s at 5000 ms). The update check runs on every 501st tick (about 2505 s).
        /// This handler runs on the UI thread because it is a Windows Forms timer.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            contaTimer++;
            contaUpdate++;
            controllaPDF.Resetta();
            controllaTelematici.Resetta();
            controllaMessaggi.Resetta();
            controllaFatturaElettronica.Resetta();
            if (contaTimer > 10)
            {
                controllaPDF.AzzeraListaFileNotificati();
                controllaTelematici.AzzeraListaFileNotificati();
                controllaMessaggi.AzzeraListaFileNotificati();
                controllaFatturaElettronica.AzzeraListaFileNotificati();
                contaTimer = 0;
            }
            if (contaUpdate > 500)
            {
                controllaAggiornamenti();
                contaUpdate = 0;
            }
            try
            {
                // Every .MSG file in the message folder is passed to ElaboraFile on every tick.
                // The .MSG branch of ElaboraFile deletes the file afterwards, so the same command
                // is not run again on the next tick.
                if (Directory.GetFiles(Settings.Default.PathFileMessaggi).Length > 0)
                {
                    String[] files = System.IO.Directory.GetFiles(Settings.Default.PathFileMessaggi);
                    foreach (string NomeFile in files)
                    {
                        if (Path.GetExtension(NomeFile).ToUpper().Equals(".MSG"))
                        {
                            ElaboraFile(NomeFile);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// The order of steps matters: the message and e-invoice folders are created before their
        /// watchers start. The PDF and telematici folders are passed to their watchers as they are.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            this.lblVersione.Text = "ver. " + Application.ProductVersion;
            // Creating and closing the writer leaves an empty marker file beside the executable.
            // esciToolStripMenuItem_Click deletes this file on a confirmed exit.
            StreamWriter writer = new StreamWriter(Path.GetDirectoryName(Application.ExecutablePath) + "\\VelbeZaSyncStarted.gb");
            writer.Close();
            notifyIcon.Text = "VelbeZaService";
            this.Visible = false;
            notifyIcon.Visible = true;
            ShowInTaskbar = false;
            // Hide is posted with BeginInvoke so that it runs after Load finishes and the form is
            // first shown. A direct Hide inside Load would be undone by that first Show.
            this.BeginInvoke(new MethodInvoker(this.Hide));
            controllaPDF.Run(this, Settings.Default.PathFilePDF);
            controllaTelematici.Run(this, Settings.Default.PathFileTelematici);
            if (!Directory.Exists(Settings.Default.PathFileMessaggi))
            {
                Directory.CreateDirectory(Settings.Default.PathFileMessaggi);
            }
            controllaMessaggi.Run(this, Settings.Default.PathFileMessaggi);
            // "0" selects open; any other stored value selects print. The same rule is used in
            // ElaboraFile.
            if (Settings.Default.Operazione.Equals("0"))
            {
                rbApri.Checked = true;
            }
            else
            {
                rbStampa.Checked = true;
            }
            // Checking the box while it is unchecked raises CheckedChanged, which also writes the
            // shortcut. When the setting is false the box is already unchecked, so no event fires
            // and no confirmation dialog appears at startup.
            if (Settings.Default.EsecuzioneAutomatica)
            {
                chkEsecuzioneAutomatica.Checked = true;
            }
            else
            {
                chkEsecuzioneAutomatica.Checked = false;
            }
            if (!Directory.Exists(Settings.Default.PathFatturaElettronica))
            {
                Directory.CreateDirectory(Settings.Default.PathFatturaElettronica);
            }
            controllaFatturaElettronica.Run(this, Settings.Default.PathFatturaElettronica);
            CTRLEsecuzioneAutomatica();
            controllaAggiornamenti();
            notifyIcon.BalloonTipText = "Servizio VelbeZaService avviato.";
            notifyIcon.ShowBalloonTip(1);
        }
        /// <summary>
        /// Runs on startup, from the tray menu and every 501 ticks. It sets up AutoUpdater with no
        /// remind-later choice, an in-app download instead of opening the download page, and an
        /// Italian UI. It then starts a check against the URL in Settings.
        /// </summary>
        private void controllaAggiornamenti()
        {
            AutoUpdater.LetUserSelectRemindLater = false;
            AutoUpdater.OpenDownloadPage = false;
            AutoUpdater.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("it-IT");
            AutoUpdater.Start(Settings.Default.UrlAggiornamenti);
        }
        /// <summary>
        /// Keeps the Startup folder in line with the EsecuzioneAutomatica setting. When the setting
        /// is true, a shortcut to the current executable is created or overwritten on every call.
        /// When it is false, an existing shortcut is deleted.
        /// </summary>
        private void CTRLEsecuzioneAutomatica()
        {
            WshShell shell;
            IWshShortcut fileLink;
            if (Settings.Default.EsecuzioneAutomatica.Equals(true))
            {
                shell = new WshShell();
                fileLink = (IWshShortcut)shell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\DranoRel.lnk");
                fileLink.TargetPath = Application.ExecutablePath;
                fileLink.Description = "Avvia DranoReler";
                fileLink.IconLocation = Application.StartupPath + "\\DranoRel.ico";
                fileLink.Save();
            }
            else
            {
                if (System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\DranoRel.lnk"))
                {
                    System.IO.File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\DranoRel.lnk");
                }
            }
        }
        private void esciToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // On Yes, the marker file written in frmMain_Load is deleted, and the tray icon is
            // hidden so it does not stay in the notification area after the process ends.
            // Environment.Exit then ends the process directly, without a normal form close.
            DialogResult res = System.Windows.Forms.MessageBox.Show("Chiudendo il servizio non saranno più aperti o stampati automaticamente i file prodotti dal gestionale GalmeTor in versione Cloud. Continuare?", "Uscita", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (res == DialogResult.Yes)
            {
                System.IO.File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + "\\VelbeZaSyncStarted.gb");
                notifyIcon.Visible = false;
                Environment.Exit(0);
            }
        }
        private void opzioniToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Visible = true;
            this.WindowState = System.Windows.Forms.FormWindowState.Normal;
        }
        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
        private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.Visible = true;
            this.WindowState = System.Windows.Forms.FormWindowState.Normal;
        }
        /// <summary>
        /// Waits until the file can be used, then acts on it by extension. PDF opens or prints by
        /// Operazione, HTML opens in the default handler, and .MSG is read as a command by its name
        /// prefix. Anything else is selected in Explorer. Files with no extension are skipped.
        /// Exceptions thrown inside the switch are written to the console and not passed on.
        /// </summary>
        public void ElaboraFile(string NomeFile)
        {
            if (Path.GetExtension(NomeFile).ToUpper() == "")
            {
                return;
            }
            else
            {
                // A .MSG file gets a fixed 500 ms pause. Other files are polled with
                // Utils.IsFileReady up to 100 times at 500 ms each, so at most about 50 s, and
                // processing goes on after that even if the file never became ready.
                if (Path.GetExtension(NomeFile).ToUpper().Equals(".MSG"))
                {
                    System.Threading.Thread.Sleep(500);
                }
                else
                {
                    int conta = 100;
                    while (!Utils.IsFileReady(NomeFile) && conta > 0)
                    {
                        System.Threading.Thread.Sleep(500);
                        conta--;
                    }
                }
            }
            try
            {
                Process p = new Process();
                switch (Path.GetExtension(NomeFile).ToUpper())
                {
                    case ".PDF":
                        if (Settings.Default.Operazione.Equals("0"))
                        {
                            this.notifyIcon.BalloonTipText = "Apertura PDF in corso..";
                            this.notifyIcon.ShowBalloonTip(3);
                            p.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                            p.StartInfo.UseShellExecute = true;
                            p.StartInfo.FileName = NomeFile;
                            p.Start();
                            // Waiting up to 3 s for the viewer to become idle gives it a chance to
                            // create its main window before that handle is brought to the front.
                            p.WaitForInputIdle(3000);
                            SetForegroundWindow(p.MainWindowHandle);
                        }
                        else
                        {
                            this.notifyIcon.BalloonTipText = "Stampa PDF in corso..";
                            this.notifyIcon.ShowBalloonTip(3);
                            // The object initializer replaces the Process created above with a new
                            // one that uses the "print" verb. The file is sent to the printer
                            // through its associated application.
                            p = new Process
                            {
                                StartInfo =
                                                    {
                                                        CreateNoWindow = true,
                                                        Verb = "print",
                                                        FileName = NomeFile
                                                    }
                            };
                            p.Start();
                        }
                        break;
                    case ".HTML":
                        this.notifyIcon.BalloonTipText = "Apertura HTML in corso..";
                        this.notifyIcon.ShowBalloonTip(3);
                        p.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                        p.StartInfo.UseShellExecute = true;
                        p.StartInfo.FileName = NomeFile;
                        p.Start();
                        p.WaitForInputIdle(3000);
                        SetForegroundWindow(p.MainWindowHandle);
                        break;
                    default:
                        if (Path.GetExtension(NomeFile).ToUpper() == ".MSG")
                        {
                            String NomeProg = Path.GetFileNameWithoutExtension(NomeFile);
                            // A MEETING-TV command copies the base Meeting-TV.exe to an executable
                            // named after the message file, if that copy does not exist yet. It
                            // deletes the message file, runs the copy through a temporary batch
                            // file and then deletes the batch file.
                            if (Path.GetFileNameWithoutExtension(NomeFile).ToUpper().StartsWith("MEETING-TV"))
                            {
                                if (System.IO.File.Exists("c:\\velbeza\\prog\\Meeting-TV.exe"))
                                {
                                    if (!System.IO.File.Exists("c:\\velbeza\\prog\\" + NomeProg + ".exe"))
                                    {
                                        System.IO.File.Copy("c:\\velbeza\\prog\\Meeting-TV.exe", "c:\\velbeza\\prog\\" + NomeProg + ".exe");
                                    }
                                    if (System.IO.File.Exists("c:\\velbeza\\prog\\" + NomeProg + ".exe"))
                                    {
                                        this.notifyIcon.BalloonTipText = "Apertura webinar in corso..";
                                        this.notifyIcon.ShowBalloonTip(3);
                                        int conta = 100;
                                        // Deletion is retried up to 100 times, and a failed
                                        // attempt is only logged. If the file still exists after
                                        // Delete, the loop waits 500 ms and tries once more within
                                        // the same pass.
                                        while (System.IO.File.Exists(NomeFile) && conta > 0)
                                        {
                                            try
                                            {
                                                System.IO.File.Delete(NomeFile);
                                                if (System.IO.File.Exists(NomeFile))
                                                {
                                                    System.Threading.Thread.Sleep(500);
                                                    System.IO.File.Delete(NomeFile);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                System.Console.WriteLine(e.StackTrace);
                                            }
                                            conta--;
                                        }
                                        String AppName = "c:\\velbeza\\prog\\" + NomeProg + ".bat";
                                        // The executable path is quoted so that spaces work. Every
                                        // % is doubled because cmd treats % as variable expansion
                                        // in a batch file. For example, the name "Meeting-TV 5%"
                                        // is written as ...\Meeting-TV 5%%.exe, which cmd reads
                                        // back as a single %.
                                        System.IO.File.WriteAllText(AppName, "\"c:\\velbeza\\prog\\" + NomeProg.Replace("%", "%%") + ".exe\"");
                                        p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                                        // UseShellExecute must be false for standard output and
                                        // error to be redirected. The BeginErrorReadLine and
                                        // BeginOutputReadLine calls below need that redirection,
                                        // or they throw.
                                        p.StartInfo.UseShellExecute = false;
                                        p.StartInfo.FileName = AppName;
                                        p.StartInfo.RedirectStandardError = true;
                                        p.StartInfo.RedirectStandardOutput = true;
                                        try
                                        {
                                            p.Start();
                                            p.BeginErrorReadLine();
                                            p.BeginOutputReadLine();
                                            SetForegroundWindow(p.MainWindowHandle);
                                        }
                                        catch (Exception e)
                                        {
                                            System.Console.WriteLine(e.StackTrace);
                                        }
                                        // The batch file is deleted after the process starts, with
                                        // up to 100 tries 500 ms apart. A delete that fails while
                                        // cmd still holds the file is logged and retried.
                                        conta = 100;
                                        while (System.IO.File.Exists(AppName) && conta > 0)
                                        {
                                            try
                                            {
                                                System.Threading.Thread.Sleep(500);
                                                System.IO.File.Delete(AppName);
                                            }
                                            catch (Exception ex)
                                            {
                                                System.Console.WriteLine(ex.StackTrace);
                                            }
                                            conta--;
                                        }
                                    }
                                }
                            }
                            // An APRILINK command holds a web address as its text. The address is
                            // opened only if ProvaIndirizzoWeb accepts it, and the message file is
                            // then deleted with up to 100 tries 50 ms apart.
                            if (Path.GetFileNameWithoutExtension(NomeFile).ToUpper().StartsWith("APRILINK"))
                            {
                                string FileLink = string.Empty;
                                this.notifyIcon.BalloonTipText = "Apertura pagina in corso..";
                                this.notifyIcon.ShowBalloonTip(3);
                                FileLink = System.IO.File.ReadAllText(NomeFile);
                                Uri IndirizzoLink;
                                if (ProvaIndirizzoWeb(FileLink, out IndirizzoLink))
                                {
                                    p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                                    p.StartInfo.UseShellExecute = true;
                                    p.StartInfo.FileName = IndirizzoLink.AbsoluteUri;
                                    try
                                    {
                                        p.Start();
                                        SetForegroundWindow(p.MainWindowHandle);
                                    }
                                    catch (Exception e)
                                    {
                                        System.Console.WriteLine(e.StackTrace);
                                    }
                                }
                                int conta = 100;
                                while (System.IO.File.Exists(NomeFile) && conta > 0)
                                {
                                    try
                                    {
                                        System.Threading.Thread.Sleep(50);
                                        System.IO.File.Delete(NomeFile);
                                    }
                                    catch (Exception e)
                                    {
                                        System.Console.WriteLine(e.StackTrace);
                                    }
                                    conta--;
                                }
                            }
                            // An APRICARTELLA command holds a path. A file path opens Explorer
                            // with that file selected, a folder path opens the folder, and any
                            // other text opens nothing.
                            if (Path.GetFileNameWithoutExtension(NomeFile).ToUpper().StartsWith("APRICARTELLA"))
                            {
                                string FileLink = string.Empty;
                                this.notifyIcon.BalloonTipText = "Apertura cartella in corso..";
                                this.notifyIcon.ShowBalloonTip(3);
                                FileLink = System.IO.File.ReadAllText(NomeFile);
                                if (System.IO.File.Exists(FileLink))
                                {
                                    System.Diagnostics.Process.Start("explorer.exe", " /select, \"" + FileLink + "\"");
                                }
                                else
                                {
                                    try
                                    {
                                        if (System.IO.Directory.Exists(FileLink))
                                        {
                                            System.Diagnostics.Process.Start("explorer.exe", FileLink);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                try { System.IO.File.Delete(NomeFile); } catch (Exception) { }
                            }
                            // Runs for every .MSG, including one whose name matches no known
                            // prefix, so an unknown command is removed too.
                            try { System.IO.File.Delete(NomeFile); } catch (Exception) { }
                        }
                        else
                        {
                            // Covers any extension other than PDF, HTML and MSG, for example a DOC
                            // or XLS output. Explorer's /select switch opens the file's folder
                            // with that file highlighted.
                            this.notifyIcon.BalloonTipText = "Apertura cartella in corso..";
                            this.notifyIcon.ShowBalloonTip(3);
                            System.Diagnostics.Process.Start("explorer.exe", " /select, \"" + NomeFile + "\"");
                        }
                        break;
                }
            }
            catch (Exception ee)
            {
                Console.WriteLine(ee.StackTrace);
            }
        }
        private static bool ProvaIndirizzoWeb(string testo, out Uri indirizzo)
        {
            string valore = (testo ?? string.Empty).Trim();
            if (Uri.TryCreate(valore, UriKind.Absolute, out indirizzo) && (indirizzo.Scheme == Uri.UriSchemeHttp || indirizzo.Scheme == Uri.UriSchemeHttps))
            {
                return true;
            }
            if (valore.StartsWith("www.", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate("http://" + valore, UriKind.Absolute, out indirizzo) && indirizzo.Scheme == Uri.UriSchemeHttp)
            {
                return true;
            }
            indirizzo = null;
            return false;
        }
        /// <summary>
        /// Only this handler calls Settings.Default.Save in this class, so it stores the Operazione
        /// choice and any EsecuzioneAutomatica change made in the panel. After saving, the panel is
        /// hidden again.
        /// </summary>
        private void cmdOk_Click(object sender, EventArgs e)
        {
            if (rbApri.Checked)
            {
                Settings.Default["Operazione"] = "0";
            }
            else
            {
                Settings.Default["Operazione"] = "1";
            }
            Settings.Default.Save();
            this.Hide();
        }
        /// <summary>
        /// Unchecking asks for confirmation. On No, setting Checked back to true raises this
        /// handler again, which sets the setting to true and rewrites the shortcut. After that, the
        /// outer call reaches CTRLEsecuzioneAutomatica a second time.
        /// </summary>
        private void chkEsecuzioneAutomatica_CheckedChanged(object sender, EventArgs e)
        {
            if (chkEsecuzioneAutomatica.Checked)
            {
                Settings.Default.EsecuzioneAutomatica = true;
            }
            else
            {
                DialogResult res = System.Windows.Forms.MessageBox.Show("Sei sicuro di voler eliminare il programma dall\'esecuzione automatica?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (res == DialogResult.Yes)
                {
                    Settings.Default.EsecuzioneAutomatica = false;
                }
                else
                {
                    chkEsecuzioneAutomatica.Checked = true;
                }
            }
            CTRLEsecuzioneAutomatica();
        }
        private void label1_Click(object sender, EventArgs e)
        {
        }
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
        }
        private void controllaAggiornamentiToolStripMenuItem_Click(object sender, EventArgs e)
        {
            controllaAggiornamenti();
        }
        private void timerMsg_Tick(object sender, EventArgs e)
        {
        }
    }
}

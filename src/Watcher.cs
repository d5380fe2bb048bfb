/*
 * Watches one folder and hands each file created, changed or renamed there to the form's
 * ElaboraFile, once per path until AzzeraListaFileNotificati clears the list. Run calls Resetta
 * first, and Resetta can be called again later. It builds a watcher only when none is raising
 * events and the folder exists.
 */
using System.Collections.Generic;
using System.IO;
namespace DranoRel
{
    public class Watcher
    {
        private FileSystemWatcher watcher = null;
        private frmMain form;
        private string path;
        private List<string> ListaFileNotificati = new List<string>();
        public void Run(frmMain form, string path)
        {
            this.form = form;
            this.path = path;
            this.Resetta();
        }
        public void Resetta()
        {
            if (this.watcher != null && this.watcher.EnableRaisingEvents)
            {
                return;
            }
            // A missing folder leaves no watcher; a later Resetta builds one once the folder
            // exists.
            if (!Directory.Exists(this.path))
            {
                return;
            }
            if (this.watcher != null)
            {
                this.watcher.Dispose();
            }
            this.watcher = new FileSystemWatcher(this.path);
            // Events are raised through the form's Invoke, so the handlers run on the form's
            // thread.
            this.watcher.SynchronizingObject = this.form;
            this.watcher.Created += new FileSystemEventHandler(this.watcher_Changed);
            this.watcher.Changed += new FileSystemEventHandler(this.watcher_Changed);
            this.watcher.Renamed += new RenamedEventHandler(this.watcher_Changed);
            this.watcher.Error += new ErrorEventHandler(this.watcher_Error);
            this.watcher.EnableRaisingEvents = true;
        }
        public void AzzeraListaFileNotificati()
        {
            this.ListaFileNotificati.Clear();
        }
        private void watcher_Changed(object sender, FileSystemEventArgs e)
        {
            // One new file raises both Created and Changed, so the list drops the repeats;
            // File.Exists skips folders and removed files.
            if (this.ListaFileNotificati.Contains(e.FullPath) || !System.IO.File.Exists(e.FullPath))
            {
                return;
            }
            this.ListaFileNotificati.Add(e.FullPath);
            this.form.ElaboraFile(e.FullPath);
        }
        private void watcher_Error(object sender, ErrorEventArgs e)
        {
            // A stopped watcher lets the next Resetta dispose it and build a new one.
            this.watcher.EnableRaisingEvents = false;
        }
    }
}

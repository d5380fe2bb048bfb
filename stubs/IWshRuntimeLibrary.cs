// Stand-in for IWshRuntimeLibrary, the COM interop of the Windows Script Host (no package, and Mono has no COM), with
// only the members that frmMain calls: Save writes the shortcut as a small text file holding its three values.
namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }
    public class WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
        private class WshShortcut : IWshShortcut
        {
            private readonly string pathLink;
            public WshShortcut(string pathLink)
            {
                this.pathLink = pathLink;
            }
            public string TargetPath { get; set; }
            public string Description { get; set; }
            public string IconLocation { get; set; }
            public void Save()
            {
                System.IO.File.WriteAllLines(this.pathLink, new string[] { "TargetPath=" + this.TargetPath, "Description=" + this.Description, "IconLocation=" + this.IconLocation });
            }
        }
    }
}

using System.Drawing;

namespace GalreVio.Properties
{
    /// <summary>
    /// The program's resources: the tray icon, embedded from Properties/MainIcon.ico.
    /// </summary>
    internal static class Resources
    {
        internal static Icon MainIcon
        {
            get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("GalreVio.Properties.MainIcon.ico")); }
        }
    }
}

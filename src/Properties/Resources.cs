/*
 * Exposes three menu-item bitmaps, each loaded from the embedded resource named after its
 * property, and every read builds a new Bitmap.
 */
using System.Drawing;
using System.Reflection;

namespace DownloaderAppUpdater.Properties
{
    // Картинки пунктов меню версий, встроенные в сборку
    internal static class Resources
    {
        internal static Bitmap newVersion => Load(nameof(newVersion));
        internal static Bitmap recomendedVersion => Load(nameof(recomendedVersion));
        internal static Bitmap currentVersion => Load(nameof(currentVersion));

        private static Bitmap Load(string name)
        {
            // The manifest name must equal the bare property name; a missing resource gives a null
            // stream, and the Bitmap constructor then throws.
            return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
        }
    }
}

/*
 * Shows one window filled by a single "Versions" button, and each click awaits the
 * ClickHandlerAsync method of one Downloader created at startup.
 */
using System;
using System.Windows.Forms;

namespace DownloaderAppUpdater
{
    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on its UI thread.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Downloader downloader = new Downloader();
            Button button = new Button { Text = "Versions", Dock = DockStyle.Fill };
            button.Click += async (sender, e) => await downloader.ClickHandlerAsync();
            Form form = new Form { Text = "DownloaderAppUpdater" };
            form.Controls.Add(button);
            Application.Run(form);
        }
    }
}

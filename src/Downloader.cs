/*
 * Lists the branches of a repository through the web API named in the app settings, shows them as
 * a context menu at the mouse cursor, and replaces the running executable with the build from
 * whichever branch the user picks. ClickHandlerAsync first checks connectivity by DNS, then
 * downloads and parses the branch JSON, fills the menu and marks the newest, recommended and
 * current entries with images. The menu's click handler downloads the chosen build as new.exe,
 * then hands the swap to a hidden cmd shell that ends this process, deletes the old file, renames
 * the download and starts it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DownloaderAppUpdater.Properties;

namespace DownloaderAppUpdater
{
    internal class Downloader
    {
        private readonly ContextMenuStrip contextMenuStripVersions = new ContextMenuStrip();
        /// <summary>
        /// Keeps the attached click handler so the next call can unsubscribe it first; otherwise
        /// every call would add one more handler and a single click would start several downloads.
        /// </summary>
        private ToolStripItemClickedEventHandler versionClicked;
        private static readonly string exeName = AppDomain.CurrentDomain.FriendlyName;
        private static readonly string exePath = Assembly.GetEntryAssembly().Location;
        private static readonly string currentName = Assembly.GetExecutingAssembly().GetName().Name;
        private static readonly string currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
        private static readonly string currentFullNameAndVersion = $"{currentName}-{currentVersion}";
        private static readonly string site = ConfigurationManager.AppSettings["site"];
        private static readonly string repository = ConfigurationManager.AppSettings["repository"];
        private static readonly string repositoryAPI = ConfigurationManager.AppSettings["repositoryAPI"];

        public async Task ClickHandlerAsync()
        {
            // Relative "new.exe" in both the download and the ren command resolves against this
            // directory, so both refer to the file beside the program.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            using (WebClient webClient = new WebClient())
            {
                if (CheckedConnection() == true)
                {
                    try
                    {
                        webClient.Headers.Add("User-Agent", "CheckedMyApp");
                        string branchesUrl = $"{repositoryAPI}/branches";
                        string branchesResponseBody = await webClient.DownloadStringTaskAsync(branchesUrl);
                        JArray branchesArray = JArray.Parse(branchesResponseBody);
                        contextMenuStripVersions.Items.Clear();
                        int menuItemCount = 0;
                        // Only object elements contribute, each adding its "name" value as one
                        // menu item in response order.
                        foreach (JToken branch in branchesArray)
                        {
                            if (branch is JObject branchObject)
                            {
                                string branchName = branchObject["name"].ToString();
                                contextMenuStripVersions.Items.Add(branchName);
                                menuItemCount++;
                            }
                        }
                        if (menuItemCount > 0)
                        {
                            if (menuItemCount == 1)
                            {
                                contextMenuStripVersions.Items[0].Image = Resources.newVersion;
                                contextMenuStripVersions.Items[0].Image = Resources.recomendedVersion;
                            }
                            // With three branches a, b, c, item c gets the newest-version image
                            // and b the recommended one.
                            if (menuItemCount > 1)
                            {
                                contextMenuStripVersions.Items[menuItemCount - 1].Image = Resources.newVersion;
                                contextMenuStripVersions.Items[menuItemCount - 2].Image = Resources.recomendedVersion;
                            }
                            // Отображение текущей версии
                            for (int i = 0; i < contextMenuStripVersions.Items.Count; i++)
                            {
                                // Only the first item whose text equals the running assembly's
                                // name and version is marked, replacing any image set above.
                                if (contextMenuStripVersions.Items[i].Text == currentFullNameAndVersion)
                                {
                                    contextMenuStripVersions.Items[i].Image = Resources.currentVersion;
                                    break;
                                }
                            }
                        }
                        contextMenuStripVersions.ItemClicked -= versionClicked;
                        contextMenuStripVersions.ItemClicked += versionClicked = async (sender, e) =>
                        {
                            try
                            {
                                // Получить имя элемента, который был нажат
                                string versionName = e.ClickedItem.Text;
                                webClient.DownloadFile($"{repository}/blob/{versionName}/{currentName}.exe", "new.exe");
                                // Необходимо для замены exe файла программы на новый.
                                Cmd("taskkill /f /im \"" + exeName + "\" && timeout /t 1 && del \"" + exePath + "\" && ren new.exe \"" + exeName + "\" && \"" + exePath + "\"");
                            }
                            catch (WebException ex)
                            {
                                MessageBox.Show("Error: " + ex.Message, "Error",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                            }
                        };
                        contextMenuStripVersions.Show(Control.MousePosition);
                    }
                    catch (WebException ex)
                    {
                        MessageBox.Show("Error: " + ex.Message, "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show("Error: нету Ентернетя у тибя, дурак!!", "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                }
            }
        }
        // Проверка на подключение к интернету
        public static bool CheckedConnection()
        {
            try
            {
                // A name lookup of the configured site stands in for a connectivity test; any
                // exception, including one from a missing setting, yields false.
                Dns.GetHostEntry(site);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public void Cmd(string line)
        {
            // Process.Start returns without waiting; "/c" makes cmd exit once the line finishes,
            // and the window stays hidden.
            Process.Start(new ProcessStartInfo
            {
                FileName = "cmd",
                Arguments = "/c " + line,
                WindowStyle = ProcessWindowStyle.Hidden
            });
        }
    }
}

/*
 * Shows releases and their changes in a navigation bar and can download and install the newest
 * release. The constructor sorts the releases by version and builds one collapsed group per
 * release with one item per matching change; clicking an item shows its text in the details box.
 * Install asks for confirmation, builds a temp path from the view model's newest version,
 * downloads the MSI with a WebClient and, on success, starts msiexec on it, raises
 * DownloadFinishedEvent and closes. Closing the window cancels a running download and detaches the
 * item click handlers.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.NavBar;
using BelnoTo.Model.Administration;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Windows;
using System.Windows.Media.Imaging;
using WPFLocalizeExtension.Engine;

namespace PriceParser
{
    public partial class UpdateReleaseView : ThemedWindow
    {
        /// <summary>
        /// Releases is the sorted copy; Changes is the caller's collection, searched by id when an
        /// item is clicked.
        /// </summary>
        private ObservableCollection<Release> Releases;
        private ObservableCollection<Change> Changes;
        /// <summary>
        /// Set by CreateFilePath; it is both the download target and the file handed to msiexec.
        /// </summary>
        private string? FileName;
        private string? Adress;
        private UpdateReleaseViewModel ViewModel;
        /// <summary>
        /// Kept so Window_Closing can cancel a running download; null until the first install.
        /// </summary>
        private WebClient? client;

        public delegate void DownloadFinishedEventHandler(object sender, EventArgs e);

        public event DownloadFinishedEventHandler? DownloadFinishedEvent;

        public UpdateReleaseView(ObservableCollection<Release> releases, ObservableCollection<Change> changes)
        {
            try
            {
                ThemeManager.SetThemeName(this, PriceParserV5.Settings.Default.Theme);
            }
            catch
            {
                //Einstellungen nicht vorhanden?
            }

            InitializeComponent();

            //die Releases nach der Release Nummer (2.40.0.0) absteigend sortieren, Teil für Teil als Zahl
            Releases = new ObservableCollection<Release>(releases.OrderByDescending(r => Version.TryParse(r.releaseNumber, out var v) ? v : null).ToList());
            Changes = changes;
            ViewModel = new UpdateReleaseViewModel(Releases, Changes);
            DataContext = ViewModel;

            ThemeManager.SetThemeName(this, PriceParserV5.Settings.Default.Theme);

            ReleasesNavBar.Groups.Clear();

            // Groups are added in sorted order, newest version first; a release number that
            // Version.TryParse rejects becomes null, which sorts below every version, so such
            // releases come last.
            foreach (var release in Releases)
            {
                var navBarGroup = new NavBarGroup();
                navBarGroup.Header = release.releaseNumber;

                //alle Changes, die bei dem aktuellen Release vorhanden sind, im Release-NavBarItem hinzufügen
                var changeForRelease = changes.Where(c => c.releaseId == release.id).ToList();
                // Changes are matched through releaseId; a release without any still gets an empty
                // group.
                foreach (var change in changeForRelease)
                {
                    var navBarItem = new NavBarItem();
                    navBarItem.Content = change.text;
                    // neue Änderungen haben weder Häkchen für Fix oder Change
                    if (change.fix)
                    {
                        navBarItem.ImageSource = new BitmapImage(new Uri("/PriceParserV5;component/Images/Fix.png", UriKind.Relative));
                    }
                    else if (change.change)
                    {
                        navBarItem.ImageSource = new BitmapImage(new Uri("/PriceParserV5;component/Images/Change.png", UriKind.Relative));
                    }
                    else//dann ist es ein neues Feature
                    {
                        navBarItem.ImageSource = new BitmapImage(new Uri("/PriceParserV5;component/Images/New.png", UriKind.Relative));
                    }
                    // NavBarItem_Click reads this id back from Tag to find the change, and its
                    // cast expects an int.
                    navBarItem.Tag = change.id;
                    navBarItem.Click += NavBarItem_Click;
                    navBarGroup.Items.Add(navBarItem);
                }

                //eine Version soll initial nicht ausgeklappt sein
                navBarGroup.IsExpanded = false;

                ReleasesNavBar.Groups.Add(navBarGroup);
            }
        }

        private void Window_Closing(object? sender, CancelEventArgs e)
        {
            // Ein noch laufender Download wird abgebrochen, so startet danach keine Installation
            client?.CancelAsync();
            // Events entfernen
            foreach (NavBarGroup releaseNavBarGroup in ReleasesNavBar.Groups)
            {
                // Each item is cast inside try, so an entry of another type is skipped instead of
                // ending the loop.
                foreach (object releaseNavBarItem in releaseNavBarGroup.Items)
                {
                    try
                    {
                        ((NavBarItem)releaseNavBarItem).Click -= NavBarItem_Click;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ButtonCancle_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void NavBarItem_Click(object? sender, EventArgs e)
        {
            var navBarItem = (NavBarItem)sender!;
            // When no change has this id, the details box keeps its current text.
            var changeId = (int)navBarItem.Tag;
            var change = Changes.Where(c => c.id == changeId).FirstOrDefault();
            if (change != null)
            {
                ChangeDetails.Text = change.text;
            }
        }

        private void InstallUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            var rm = new ResourceManager("PriceParserV5.Resources.Strings", typeof(UpdateReleaseView).Assembly);
            System.Globalization.CultureInfo culture = LocalizeDictionary.Instance.Culture;
            if (MessageBox.Show(rm.GetString("UpdateReleaseView_MsgInstallConfirm", culture), rm.GetString("UpdateReleaseView_MsgInstallTitle", culture), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // The path must exist before the address is built, since the download URL ends
                // with the MSI file name taken from FileName.
                CreateFilePath();
                Adress = "https://updates.example/download/";
                DownLoadFileInBackground(Adress + Path.GetFileName(FileName));
            }
        }

        public void DownLoadFileInBackground(string address)
        {
            // Each call stores a new WebClient in the field, and Window_Closing cancels whichever
            // one is stored.
            client = new WebClient();
            var uri = new Uri(address);

            // Call a function when download has finsihed
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCallback);

            // Call a function when download reports progress
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressCallback);

            // Starts the download
            client.DownloadFileAsync(uri, FileName);
        }

        /// <summary>
        /// WebClient raises this on the thread that started the download, which lets the handler
        /// update controls. The client is disposed in every outcome; on error the partial file is
        /// removed and the method returns before the installer step.
        /// </summary>
        private void DownloadFileCallback(object? sender, AsyncCompletedEventArgs e)
        {
            client?.Dispose();
            // A cancelled download also ends with an error; it is not reported, but its file is
            // deleted too and nothing is installed.
            if (e.Error != null)
            {
                var rm = new ResourceManager("PriceParserV5.Resources.Strings", typeof(UpdateReleaseView).Assembly);
                System.Globalization.CultureInfo culture = LocalizeDictionary.Instance.Culture;
                if (!e.Cancelled)
                {
                    MessageBox.Show(rm.GetString("UpdateReleaseView_MsgDownloadError", culture) + " " + e.Error.Message, rm.GetString("UpdateReleaseView_MsgDownloadErrorTitle", culture), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                if (File.Exists(FileName))
                {
                    File.Delete(FileName);
                }
                return;
            }
            // On success msiexec is started with /i and the quoted path, so spaces in the temp
            // folder do not split the argument; the window does not wait for the installer.
            InstallUpdateButton.IsEnabled = true;
            Process installProgram = new();
            installProgram.StartInfo.FileName = "msiexec.exe";
            installProgram.StartInfo.Arguments = "/i \"" + FileName + "\"";
            installProgram.Start();

            // Subscribers are notified before Close, while the window is still open.
            if (DownloadFinishedEvent != null)
            {
                DownloadFinishedEvent(this, new EventArgs());
            }
            Close();
        }

        private void DownloadProgressCallback(object? sender, DownloadProgressChangedEventArgs e)
        {
            ProgressPercentage.Content = e.ProgressPercentage.ToString() + "%";
            // 1048576 is 1024 × 1024 bytes, so 5,242,880 received bytes show as 5 MB, rounded to
            // two decimals.
            double MByte = Math.Round(e.BytesReceived / 1048576F, 2);
            double MByteMax = Math.Round(e.TotalBytesToReceive / 1048576F, 2);
            var rm = new ResourceManager("PriceParserV5.Resources.Strings", typeof(UpdateReleaseView).Assembly);
            System.Globalization.CultureInfo culture = LocalizeDictionary.Instance.Culture;
            string? fmt = rm.GetString("UpdateReleaseView_ProgressMBFormat", culture);
            // The format takes the received size as {0} and the total as {1}; without a resource
            // entry the German fallback text is used.
            ProgressMB.Content = string.Format(fmt ?? "{0} MB von {1} MB", MByte, MByteMax);
        }

        private void CreateFilePath()
        {
            var versionArray = PriceParser.Helpers.VersionHelper.CreateCompleteVersion(ViewModel.NewestVersion).Split('.');
            var fileName = "PRICEPARSER" + versionArray[0] + "_" + versionArray[1] + "_" + versionArray[2] + "_" + versionArray[3] + ".msi";
            FileName = Path.Combine(Path.GetTempPath(), fileName);
        }
    }
}

/*
 * Downloads the installer for a given release into the temp folder in the background, shows its
 * progress, and enables the install button only once the file has fully arrived. The constructor
 * builds the local path first, then derives the download URL from that path's file name, then
 * starts the download. The `client` field is shared by the start method, the completion callback
 * and the window's Closed handler. The install button closes the dialog with true and cancel
 * closes it with false; a failed download removes its file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Resources;
using WPFLocalizeExtension.Engine;
using PriceParser.Helpers;

namespace PriceParser
{
    public partial class UpdateView : DevExpress.Xpf.Core.ThemedWindow
    {
        /// <summary>
        /// Full temp-folder path of the installer, set by CreateFilePath and read when the download
        /// starts and when a failed file is deleted.
        /// </summary>
        public string FileName { get; set; }
        public string Adress { get; set; }
        private bool UpdateNecessary;
        private string ReleaseNumber;
        /// <summary>
        /// The WebClient of the running download, also used by the Closed handler to cancel it.
        /// </summary>
        private WebClient client;

        public UpdateView(bool updateNecessary, string releaseNumber)
        {
            InitializeComponent();

            InstallUpdateButton.IsEnabled = false;
            UpdateNecessary = updateNecessary;
            this.ReleaseNumber = releaseNumber;
            // Must run before the URL is built, because the URL reuses the file name from
            // FileName.
            CreateFilePath();
            Adress = "https://updates.example/download/";
            // Only the file name part of the local path is appended, so the remote and local names
            // are the same.
            DownLoadFileInBackground(Adress + Path.GetFileName(this.FileName));
            // A download still running when the window closes is cancelled.
            Closed += (sender, e) => client.CancelAsync();
        }

        private void CreateFilePath()
        {
            var version = VersionHelper.CreateCompleteVersion( this.ReleaseNumber );
            var versionParts = version.Split('.');
            var fileName = "PRICEPARSER" + versionParts[0] + "_" + versionParts[1] + "_" + versionParts[2] + "_" + versionParts[3] + ".msi";
            FileName = Path.Combine(Path.GetTempPath(), fileName);
        }

        private void ButtonUpdate_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ButtonCancle_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        
        //Download File in Background
        public void DownLoadFileInBackground(string address)
        {
            client = new WebClient();
            Uri uri = new Uri(address);

            client.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCallback);
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressCallback);
            // Starts the download without blocking; progress and completion arrive through the two
            // handlers attached above.
            client.DownloadFileAsync(uri, FileName);
        }

        private void DownloadFileCallback(Object sender, AsyncCompletedEventArgs e)
        {
            client.Dispose();
            // A cancelled download also ends with an error; it is not reported, but its file is
            // deleted too.
            if (e.Error != null)
            {
                var LocalizedMessage = new ResourceManager("PriceParserV5.Resources.Strings", typeof(UpdateView).Assembly);
                var Culture = LocalizeDictionary.Instance.Culture;

                if (!e.Cancelled)
                {
                    MessageBox.Show(LocalizedMessage.GetString("UpdateView_MsgDownloadError", Culture) + " " + e.Error.Message,
                        LocalizedMessage.GetString("UpdateView_MsgDownloadErrorTitle", Culture), MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // Removes the partial file so an incomplete installer is never left behind.
                if (File.Exists(this.FileName))
                {
                    File.Delete(this.FileName);                    
                }

                return;
            }
            
            // Enabling the button here is the only path to ButtonUpdate_Click, so a true dialog
            // result means the download succeeded.
            InstallUpdateButton.IsEnabled = true;
        }

        private void DownloadProgressCallback(Object sender,DownloadProgressChangedEventArgs e)
        {
            ProgressPercentage.Content = e.ProgressPercentage.ToString() + "%";
            // 1048576 is 1024 × 1024 bytes; for example 3145728 bytes received shows as 3 MB,
            // rounded to two decimals.
            var bytesin = Math.Round((e.BytesReceived / 1048576.0f), 2);
            var total = Math.Round((e.TotalBytesToReceive / 1048576.0f), 2);
            
            var LocalizedMessage = new ResourceManager("PriceParserV5.Resources.Strings", typeof(UpdateView).Assembly);
            var Culture = LocalizeDictionary.Instance.Culture;
            // GetString returns null for a missing key, in which case the German default format is
            // used.
            var ProgressFormat = LocalizedMessage.GetString("UpdateView_ProgressMBFormat", Culture) ?? "{0} MB von {1} MB";
            
            ProgressMB.Content = string.Format(ProgressFormat, bytesin, total);
        }
    }
}

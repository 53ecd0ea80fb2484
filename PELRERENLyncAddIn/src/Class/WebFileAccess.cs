/*
 * Downloads message attachments asynchronously with WebClient, and fetches update files
 * synchronously into the user's application data folder. DownFile and DownFiles store each client
 * in two static dictionaries, one to its MessageFileInfo and one to its target path, so the shared
 * event handlers can find which file an event belongs to. Progress events write a percentage into
 * ProBar. Completion clears IsDownloadin, removes both entries, deletes the file on error and
 * shows the error on the UI thread. DownFile's completion also opens the file; DownFiles' does
 * not.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using PELREREN.Lync.Common;


namespace PELREREN.Lync.AddIn.Class
{
    /// <summary>
    /// <see cref="WebFileAccess"/> public class
    /// </summary>
    public static class WebFileAccess
    {
        /// <summary>
        /// Both dictionaries are keyed by the same client instances. Entries are added together and
        /// removed together, either in a completion handler or when starting a download fails.
        /// </summary>
        private static Dictionary<WebClient, MessageFileInfo> DownFilesInfo = new Dictionary<WebClient, MessageFileInfo>();
        private static Dictionary<WebClient, string> DownFilesName = new Dictionary<WebClient, string>();


        /// <summary>
        /// DownFile
        /// </summary>
        /// <param name="path"><see cref="System.String"/></param>
        /// <param name="fileinfo"><see cref="MessageFileInfo"/></param>
        public static void DownFile(string path, MessageFileInfo fileinfo)
        {
            // The busy flag is set first. It is cleared here only if starting fails; otherwise the
            // completion handler clears it.
            fileinfo.IsDownloadin = true;
            WebClient wc = null;
            try
            {
                wc = new WebClient();
                // Each call creates a new client, so Add never sees a duplicate key.
                DownFilesInfo.Add(wc, fileinfo);
                DownFilesName.Add(wc, path);
                wc.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadFileCompleted);
                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
                // DownloadFileAsync returns at once, and the outcome arrives through the two
                // handlers attached above.
                wc.DownloadFileAsync(new Uri(fileinfo.FilePath), path);
            }
            catch (System.Exception ex)
            {
                // When starting fails, both entries and the flag are undone before the exception
                // goes back to the caller.
                if (wc != null)
                {
                    DownFilesInfo.Remove(wc);
                    DownFilesName.Remove(wc);
                }
                fileinfo.IsDownloadin = false;
                throw ex;
            }
            finally
            {
                if (wc != null)
                {
                    wc.Dispose();
                    wc = null;
                }
            }
        }
        /// <summary>
        /// DownFiles
        /// </summary>
        /// <param name="path"><see cref="System.String"/></param>
        /// <param name="fileinfo"><see cref="MessageFileInfo"/></param>
        public static void DownFiles(string path, MessageFileInfo fileinfo)
        {
            WebClient wc = null;
            fileinfo.IsDownloadin = true;
            // Unlike DownFile, this path resets ProBar to 0 before starting.
            fileinfo.ProBar = 0;
            try
            {
                wc = new WebClient();
                DownFilesInfo.Add(wc, fileinfo);
                DownFilesName.Add(wc, path);
                // This differs from DownFile only in its handlers: the completion handler here
                // does not open the file.
                wc.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadFilesCompleted);
                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadsProgressChanged);
                wc.DownloadFileAsync(new Uri(fileinfo.FilePath), path);
            }
            catch (System.Exception ex)
            {
                if (wc != null)
                {
                    DownFilesInfo.Remove(wc);
                    DownFilesName.Remove(wc);
                }
                fileinfo.IsDownloadin = false;
                throw ex;
            }
            finally
            {
                if (wc != null)
                {
                    wc.Dispose();
                    wc = null;
                }
            }
        }

        /// <summary>
        /// EP프로그램 업데이트
        /// </summary>
        public static void UpdateFileDown()
        {
            WebClient wc = null;
            try
            {
                // CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(AddinSetting.Setting.UserFolder + @"\PELREREN\PELREREN Lync Messenger");
                wc = new WebClient();
                foreach (var item in AddinSetting.Setting.EPUpDateNames)
                {
                    // 받은 뒤에 바꾼다: 받지 못하면 이전 파일이 남는다
                    byte[] data = wc.DownloadData(new Uri(AddinSetting.Setting.EPUpDateURL + item));
                    // File.Delete does not throw when the file is missing. A failure part-way
                    // through the list leaves the earlier names replaced and the later ones
                    // untouched.
                    File.Delete(AddinSetting.Setting.UserFolder + @"\PELREREN\PELREREN Lync Messenger\" + item);
                    File.WriteAllBytes(AddinSetting.Setting.UserFolder + @"\PELREREN\PELREREN Lync Messenger\" + item, data);
                }
            }
            catch (System.Exception ex)
            {
                // Any download or file error goes back to the caller unchanged in type.
                throw ex;
            }
            finally
            {
                if (wc != null)
                {
                    wc.Dispose();
                    wc = null;
                }
            }

        }

        static void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            MessageFileInfo Info = DownFilesInfo[(WebClient)sender];
            try
            {
                // Multiplying before dividing keeps integer precision: 512 of 2048 bytes gives
                // 51200 / 2048 = 25. A zero total throws DivideByZeroException, which is logged
                // and leaves ProBar unchanged.
                Info.ProBar = Convert.ToInt32((e.BytesReceived * 100) / e.TotalBytesToReceive);
            }
            catch (Exception ex)
            {
                Log.Write(ex, AddinSetting.LogModel);
            }
        }

        static void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // The path is read before the entries are removed, because it is still needed for
                // delete or open.
                string fileName = DownFilesName[(WebClient)sender];
                DownFilesInfo[(WebClient)sender].IsDownloadin = false;
                DownFilesInfo.Remove((WebClient)sender);
                DownFilesName.Remove((WebClient)sender);
                // An error deletes the partial file and is rethrown into the catch below, so it
                // takes the same log-and-message path as any other failure.
                if (e.Error != null) { File.Delete(fileName); throw e.Error; }
                // Starting a file path opens it with the program associated with its extension.
                Process.Start(fileName);
            }
            catch (System.Exception ex)
            {
                Log.Write(ex, AddinSetting.LogModel);
                // Invoke shows the message box on the UI thread, whatever thread raised the event.
                Application.Current.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            MessageBox.Show(ex.Message, AddinSetting.Setting.Lang_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        }));
            }
        }

        static void wc_DownloadsProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            MessageFileInfo Info = DownFilesInfo[(WebClient)sender];
            try
            {
                // This is the same percentage as in DownFile's handler; for example, 1000 of 4000
                // bytes gives 25.
                Info.ProBar = Convert.ToInt32((e.BytesReceived * 100) / e.TotalBytesToReceive);
            }
            catch (Exception ex)
            {
                Log.Write(ex, AddinSetting.LogModel);
            }

        }

        static void wc_DownloadFilesCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                string fileName = DownFilesName[(WebClient)sender];
                DownFilesInfo[(WebClient)sender].IsDownloadin = false;
                DownFilesInfo.Remove((WebClient)sender);
                DownFilesName.Remove((WebClient)sender);
                // This mirrors DownFile's completion but ends without opening the file.
                if (e.Error != null) { File.Delete(fileName); throw e.Error; }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex, AddinSetting.LogModel);
                Application.Current.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            MessageBox.Show(ex.Message, AddinSetting.Setting.Lang_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        }));
            }
        }
    }
}

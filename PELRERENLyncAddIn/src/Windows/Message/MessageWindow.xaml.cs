/*
 * Shows one message window in one of three modes: composing a new message, reading a received
 * message, or composing a reply, reply-all or forward that is prefilled from an existing message.
 * The constructors set IsWrite and the model keys, ControlInit then switches the matching controls
 * on, and GetData loads the message from the web service and fills the fields according to
 * ReturnType. Recipients and attachments live in MessageModel, and each also gets a styled Control
 * in a panel. RecipientAdd, FileAdd and Obj_Del keep the lists and the panels in step. One
 * background thread, th, is shared by recipient lookups and sending, and IsRun marks a send in
 * progress that the Closing handler checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;
using System.Data;
using PELREREN.Lync.AddIn.Class;
using PELREREN.Lync.Common;

namespace PELREREN.Lync.AddIn.Windows.Message
{
    /// <summary>
    /// MessageWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Holds everything exchanged with the web service: language, user and message keys,
        /// recipients, files, subject, body and type. The blank-message constructor binds the
        /// progress bar to its ProBar property.
        /// </summary>
        MessageSendInfo MessageModel = new MessageSendInfo();
        /// <summary>
        /// The single worker thread for AutoComplete and Send. Every start calls ThStop first, so
        /// this window runs at most one of them at a time.
        /// </summary>
        Thread th;
        /// <summary>
        /// True from Bt_OK_Click until Send finishes or fails. While it is true, closing the window
        /// asks for confirmation and aborts the send.
        /// </summary>
        bool IsRun;
        /// <summary>
        /// Chooses the compose layout or the read layout. It must be set before ControlInit, and
        /// RecipientAdd and FileAdd also read it to pick their panel and style.
        /// </summary>
        bool IsWrite;
        /// <summary>
        /// Opens a blank compose window. Nothing is fetched, and only this constructor binds ProBar
        /// and widens SenderName across three grid columns.
        /// </summary>
        public MessageWindow()
        {
            InitializeComponent();

            // The Closing handler is attached before anything else, so every later Close call goes
            // through its send and download checks.
            this.Closing += new CancelEventHandler(MessageWindow_Closing);
            IsWrite = true;
            ControlInit();
            MessageModel.Lang = App.ViewModel.RootItem.Model.Lang;
            MessageModel.UserKey = App.ViewModel.RootItem.Model.UserKey;
            Binding Bd = new Binding("ProBar");
            Bd.Source = MessageModel;
            ProBar.SetBinding(ProgressBar.ValueProperty, Bd);
            Grid.SetColumnSpan(SenderName, 3);
        }

        /// <summary>
        /// Opens an existing message read-only. ReturnType keeps whatever value MessageModel starts
        /// with, and that value decides which GetData branch fills the window.
        /// </summary>
        public MessageWindow(string MessageKey, string BoxKey)
        {
            InitializeComponent();

            this.Closing += new CancelEventHandler(MessageWindow_Closing);
            IsWrite = false;
            ControlInit();
            MessageModel.Lang = App.ViewModel.RootItem.Model.Lang;
            MessageModel.UserKey = App.ViewModel.RootItem.Model.UserKey;
            MessageModel.MessageKey = MessageKey;
            MessageModel.BoxKey = BoxKey;
            // The fetch runs synchronously on the UI thread, so a web or data error here
            // propagates out of the constructor.
            GetData();
        }

        /// <summary>
        /// Opens a compose window prefilled from an existing message. returnType selects the reply,
        /// reply-all or forward branch of GetData.
        /// </summary>
        public MessageWindow(string MessageKey, string BoxKey, ReturnMessageType returnType)
        {
            InitializeComponent();

            this.Closing += new CancelEventHandler(MessageWindow_Closing);
            IsWrite = true;
            ControlInit();
            MessageModel.Lang = App.ViewModel.RootItem.Model.Lang;
            MessageModel.UserKey = App.ViewModel.RootItem.Model.UserKey;
            MessageModel.MessageKey = MessageKey;
            MessageModel.BoxKey = BoxKey;
            MessageModel.ReturnType = returnType;
            GetData();
        }

        /// <summary>
        /// Toggles the controls that differ between modes. Controls not mentioned keep the state
        /// they have in the XAML.
        /// </summary>
        private void ControlInit()
        {
            if (IsWrite)
            {
                Title = AddinSetting.Setting.Lang_MessageWrite;
                // Setting both MinHeight and MaxHeight to zero collapses the FRow grid row in
                // compose mode.
                FRow.MinHeight = 0;
                FRow.MaxHeight = 0;
                WriteRecipientRSV.Visibility = Visibility.Visible;
                WriteFPSCR.Visibility = Visibility.Visible;
                BodyContent.IsReadOnly = false;
                SubjectIn.IsReadOnly = false;
                MessageTypeIn1.IsEnabled = true;
                MessageTypeIn2.IsEnabled = true;
                FileAddBt.Visibility = Visibility.Visible;
                Bt_OK.Visibility = Visibility.Visible;
                BodyContent.Visibility = Visibility.Visible;
            }
            else
            {
                Title = AddinSetting.Setting.Lang_MessageRead;
                ReadRecipientRSV.Visibility = Visibility.Visible;
                ReadFPSCR.Visibility = Visibility.Visible;
                BodyContent.IsReadOnly = true;
                SubjectIn.IsReadOnly = true;
                MessageTypeIn1.IsEnabled = false;
                MessageTypeIn2.IsEnabled = false;
                Bt_All.Visibility = Visibility.Visible;
                Bt_Re.Visibility = Visibility.Visible;
                Bt_Fe.Visibility = Visibility.Visible;
                Bt_Del.Visibility = Visibility.Visible;
                WebBodyContent.Visibility = Visibility.Visible;
                // The handler is attached only in read mode, because only read mode shows the HTML
                // body in WebBodyContent.
                WebBodyContent.Navigating += new NavigatingCancelEventHandler(WebBodyContent_Navigating);
            }
        }

        /// <summary>
        /// Cancels each navigation that has a Uri and opens that address in an external browser
        /// process instead, so the embedded view keeps showing the message body. Navigations with
        /// no Uri are left alone.
        /// </summary>
        void WebBodyContent_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if(e.Uri != null)
            {
                var Sip = e.Uri.ToString();
                // Rewrites the custom link prefix to the web portal address so the external
                // browser can open it.
                if (Sip.IndexOf("kfalink://") > -1)
                    Sip = Sip.Replace("kfalink://", "http://portal.example/");

                // Quotes the whole address and turns any embedded double quote into %22, so the
                // process receives it as one argument.
                Process.Start("IEXPLORE.EXE", "\"" + Sip.Replace("\"", "%22") + "\"");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Downloads one clicked attachment into the configured download folder. The folder is
        /// created on demand, and an attachment that is already downloading is refused with a
        /// notice.
        /// </summary>
        private void File_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MessageFileInfo fi = ((FrameworkElement)sender).DataContext as MessageFileInfo;
            // Percent-escapes only the file-name part of the URL. For example, "a b.txt" at the
            // end of FilePath becomes "a%20b.txt". The change is written back into fi, so it
            // persists for later clicks.
            fi.FilePath = fi.FilePath.Replace(fi.FileName, Uri.EscapeDataString(fi.FileName));

            if (!fi.IsDownloadin)
            {
                try
                {
                    if (!Directory.Exists(AddinSetting.Setting.DownLoadFolder))
                        Directory.CreateDirectory(AddinSetting.Setting.DownLoadFolder);

                    // Resets the item's progress to zero before the transfer reports its own
                    // progress.
                    fi.ProBar = 0;
                    WebFileAccess.DownFile(GetFileName(fi.FileName, AddinSetting.Setting.DownLoadFolder), fi);
                }
                catch (Exception ex)
                {
                    Log.Write(ex, AddinSetting.LogModel);
                    MessageBox.Show(this, AddinSetting.Setting.Lang_DownError, AddinSetting.Setting.Lang_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
                MessageBox.Show(this, AddinSetting.Setting.Lang_Download, AddinSetting.Setting.Lang_Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Downloads every attachment into a folder the user picks. It runs only when no attachment
        /// is downloading, which it checks by comparing the count of idle files with the total.
        /// </summary>
        private void FileDownload_Click(object sender, RoutedEventArgs e)
        {
            if (MessageModel.Files.Where(s => s.IsDownloadin == false).Count() == MessageModel.Files.Count)
            {
                var Sfd = new System.Windows.Forms.FolderBrowserDialog();
                // The folder dialog starts at the path saved in the application settings.
                Sfd.SelectedPath = Properties.Settings.Default.DownPath;
                if (Sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // Starts each download with a unique target name. An exception stops the
                        // remaining files and shows one error message.
                        MessageModel.Files.ForEach(s => WebFileAccess.DownFiles(GetFileName(s.FileName, Sfd.SelectedPath), s));
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex, AddinSetting.LogModel);
                        MessageBox.Show(this, AddinSetting.Setting.Lang_DownError, AddinSetting.Setting.Lang_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            else
                MessageBox.Show(this, AddinSetting.Setting.Lang_Download, AddinSetting.Setting.Lang_Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Returns path\FileName, adding _1, _2 and so on before the last extension until no file
        /// of that name exists. For example, "report.v2.pdf" becomes "report.v2_1.pdf", and
        /// "readme" becomes "readme_1". Because every attempt is rebuilt from NameChk, the original
        /// parts, suffixes never pile up, such as "_1_2".
        /// </summary>
        private String GetFileName(String FileName, String path)
        {
            // Drops any directory part, so only the bare name is checked against the target
            // folder.
            FileName = Path.GetFileName(FileName);
            String[] NameChk = FileName.Split('.');
            int Num = 0;

            while (File.Exists(path + "\\" + FileName))
            {
                Num++;
                FileName = NameChk[0];
                // Rejoins every dot-separated part except the last, keeping inner dots of names
                // such as "a.b.c".
                for (int i = 1; i < NameChk.Length - 1; i++)
                {
                    FileName = FileName + "." + NameChk[i];
                }

                FileName = FileName + "_" + Num;
                if (NameChk.Length > 1)
                    FileName = FileName + "." + NameChk[NameChk.Length - 1];
            }

            return path + "\\" + FileName;
        }

        /// <summary>
        /// Handles closing in three cases. During a send it asks the user and, on Yes, aborts the
        /// thread. While any download is running it refuses to close. Otherwise it closes at once.
        /// Whenever the window really closes, it is removed from App.ViewModel.MessageWindows.
        /// </summary>
        void MessageWindow_Closing(object sender, CancelEventArgs e)
        {
            if (IsRun)
            {
                var result = MessageBox.Show(this, AddinSetting.Setting.Lang_SendClose, AddinSetting.Setting.Lang_Information, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
                else
                {
                    ThStop();

                    App.ViewModel.MessageWindows.Remove(this);
                }
            }
            else if (MessageModel.Files.Where(s => s.IsDownloadin == true).Count() != 0)
            {
                MessageBox.Show(this, AddinSetting.Setting.Lang_Download, AddinSetting.Setting.Lang_Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                e.Cancel = true;
            }
            else
                App.ViewModel.MessageWindows.Remove(this);

            // After a close that is not cancelled, refreshes the list in the main message window
            // if one is open. Any error from that refresh is swallowed, so it cannot block
            // closing.
            try
            {
                if (!e.Cancel && App.ViewModel.MessageMain != null)
                    App.ViewModel.MessageMain.GetMessageList();
            }
            catch { }
        }

        /// <summary>
        /// Sends MessageModel to the GetMessage service and fills the window from the returned
        /// DataSet. Table 0 row 0 is the header: 0 message key, 1 user key, 2 box key, 3 box type,
        /// 4 subject, 5 body, 6 sent date, 7 sender name, 8 sender SIP, 9 message type, 10 owner
        /// key of the files. Table 1 holds recipients (SIP, name, read date), and table 2 holds
        /// files (key, name, size, message key).
        /// </summary>
        public void GetData()
        {
            MessageModel.SelfSip = AddinSetting.LogModel.SelfSip;
            MessageModel.Version = AddinSetting.LogModel.Version;

            DataSet Dset = WebAccess.GetData(AddinSetting.Setting.WebServiceURL + "GetMessage", MessageModel);

            // Replaces the keys passed to the constructor with the server's values, and these are
            // the keys that reply, forward and delete use later.
            MessageModel.MessageKey = Dset.Tables[0].Rows[0][0].ToString();
            MessageModel.UserKey = Dset.Tables[0].Rows[0][1].ToString();
            MessageModel.BoxKey = Dset.Tables[0].Rows[0][2].ToString();
            MessageModel.BoxType = Convert.ToInt32(Dset.Tables[0].Rows[0][3]);

            MessageRecipientInfo Tempri = null;
            String SubBody = "";

            switch (MessageModel.ReturnType)
            {
                // Read mode shows the subject in both the field and the title bar, lists every
                // recipient with read dates, and lists attachments with download URLs.
                case ReturnMessageType.Read:
                    SubjectIn.Text = Dset.Tables[0].Rows[0][4].ToString();
                    Title = Dset.Tables[0].Rows[0][4].ToString();

                    MessageModel.Recipients.Clear();
                    foreach (DataRow dr in Dset.Tables[1].Rows)
                    {
                        Tempri = new MessageRecipientInfo();

                        Tempri.UserSip = dr[0].ToString();
                        Tempri.DisplayName = dr[1].ToString();
                        Tempri.Lang = MessageModel.Lang;
                        Tempri.ReadDate = dr[2].ToString();
                        RecipientAdd(Tempri);
                    }

                    MessageModel.Files.Clear();
                    foreach (DataRow dr in Dset.Tables[2].Rows)
                    {
                        MessageFileInfo Fi = new MessageFileInfo();

                        Fi.FileKey = dr[0].ToString();
                        Fi.FileName = dr[1].ToString();
                        Fi.FileSize = Convert.ToInt64(dr[2]);
                        Fi.MessageKey = dr[3].ToString();
                        Fi.UserKey = Dset.Tables[0].Rows[0][10].ToString();
                        // The download URL is FileURL + owner key + "/" + message key + "/" + file
                        // key + "_" + file name.
                        Fi.FilePath = AddinSetting.Setting.FileURL + Fi.UserKey + "/" + Fi.MessageKey + "/" + Fi.FileKey + "_" + Fi.FileName;
                        FileAdd(Fi);
                    }

                    // The download-all button appears only when there is at least one attachment.
                    if(Dset.Tables[2].Rows.Count>0)
                        FileDownload.Visibility = Visibility.Visible;

                    Grid.SetColumnSpan(ReadFPSCR, 2);
                    WebBodyContent.Visibility = Visibility.Visible;
                    // HTML-encodes the body, then turns line breaks into break tags. For example,
                    // "a<b", a newline and "c" become "a&lt;b</br>c", so the text shows literally
                    // with its line structure kept.
                    String Body = System.Net.WebUtility.HtmlEncode(Dset.Tables[0].Rows[0][5].ToString()).Replace(Environment.NewLine, "</br>");
                    // Prepends a UTF-8 charset meta tag and a font style before handing the string
                    // to the embedded browser.
                    WebBodyContent.NavigateToString("<meta http-equiv='Content-Type' content='text/html;charset=UTF-8'><style type=text/css>body{font-size=14px;font-family:Malgun Gothic;}</style>" + Body);

                    break;
                // Reply-all puts the original sender first, then every original recipient except
                // the current user's own SIP, so the user does not send to themselves.
                case ReturnMessageType.All:
                    SubjectIn.Text = "RE : " + Dset.Tables[0].Rows[0][4].ToString();
                    Tempri = new MessageRecipientInfo();

                    Tempri.UserSip = Dset.Tables[0].Rows[0][8].ToString();
                    Tempri.DisplayName = Dset.Tables[0].Rows[0][7].ToString();
                    Tempri.Lang = MessageModel.Lang;
                    Tempri.ReadDate = "";
                    RecipientAdd(Tempri);

                    foreach (DataRow dr in Dset.Tables[1].Rows)
                    {
                        if (dr[0].ToString() == App.ViewModel.RootItem.Model.Sip)
                            continue;

                        Tempri = new MessageRecipientInfo();

                        Tempri.UserSip = dr[0].ToString();
                        Tempri.DisplayName = dr[1].ToString();
                        Tempri.Lang = MessageModel.Lang;
                        Tempri.ReadDate = dr[2].ToString();
                        RecipientAdd(Tempri);
                    }

                    // Builds the quoted header: five empty lines of space to type in, then a
                    // separator, From, Sent and Subject, and a separator, all placed above the
                    // original body.
                    SubBody = Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine;
                    SubBody = SubBody + "-------------------------------------------------" + Environment.NewLine;
                    SubBody = SubBody + "From :" + Dset.Tables[0].Rows[0][7].ToString() + Environment.NewLine;
                    SubBody = SubBody + "Sent :" + Dset.Tables[0].Rows[0][6].ToString() + Environment.NewLine;
                    SubBody = SubBody + "Subject :" + Dset.Tables[0].Rows[0][4].ToString() + Environment.NewLine;
                    SubBody = SubBody + "-------------------------------------------------" + Environment.NewLine;

                    BodyContent.Document.Blocks.Clear();
                    BodyContent.Document.Blocks.Add(new Paragraph(new Run(SubBody + Dset.Tables[0].Rows[0][5].ToString())));

                    break;
                // Reply goes to the original sender only and carries no attachments.
                case ReturnMessageType.retrun:
                    SubjectIn.Text = "RE : " + Dset.Tables[0].Rows[0][4].ToString();
                    Tempri = new MessageRecipientInfo();

                    Tempri.UserSip = Dset.Tables[0].Rows[0][8].ToString();
                    Tempri.DisplayName = Dset.Tables[0].Rows[0][7].ToString();
                    Tempri.Lang = MessageModel.Lang;
                    Tempri.ReadDate = "";
                    RecipientAdd(Tempri);

                    SubBody = Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine;
                    SubBody = SubBody + "-------------------------------------------------" + Environment.NewLine;
                    SubBody = SubBody + "From :" + Dset.Tables[0].Rows[0][7].ToString() + Environment.NewLine;
                    SubBody = SubBody + "Sent :" + Dset.Tables[0].Rows[0][6].ToString() + Environment.NewLine;
                    SubBody = SubBody + "Subject :" + Dset.Tables[0].Rows[0][4].ToString() + Environment.NewLine;
                    SubBody = SubBody + "-------------------------------------------------" + Environment.NewLine;

                    BodyContent.Document.Blocks.Clear();
                    BodyContent.Document.Blocks.Add(new Paragraph(new Run(SubBody + Dset.Tables[0].Rows[0][5].ToString())));

                    break;
                // Forward copies the attachments but sets no recipients and no FilePath. Each file
                // keeps its original MessageKey, which Send uses to tell it apart from new
                // uploads.
                case ReturnMessageType.Forward:
                    SubjectIn.Text = "FW : " + Dset.Tables[0].Rows[0][4].ToString();
                    MessageModel.Files.Clear();

                    foreach (DataRow dr in Dset.Tables[2].Rows)
                    {
                        MessageFileInfo Fi = new MessageFileInfo();

                        Fi.FileKey = dr[0].ToString();
                        Fi.FileName = dr[1].ToString();
                        Fi.FileSize = Convert.ToInt64(dr[2]);
                        Fi.MessageKey = dr[3].ToString();
                        Fi.UserKey = Dset.Tables[0].Rows[0][10].ToString();
                        FileAdd(Fi);
                    }

                    SubBody = Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine;
                    SubBody = SubBody + "-------------------------------------------------" + Environment.NewLine;
                    SubBody = SubBody + "From :" + Dset.Tables[0].Rows[0][7].ToString() + Environment.NewLine;
                    SubBody = SubBody + "Sent :" + Dset.Tables[0].Rows[0][6].ToString() + Environment.NewLine;
                    SubBody = SubBody + "Subject :" + Dset.Tables[0].Rows[0][4].ToString() + Environment.NewLine;
                    SubBody = SubBody + "-------------------------------------------------" + Environment.NewLine;

                    BodyContent.Document.Blocks.Clear();
                    BodyContent.Document.Blocks.Add(new Paragraph(new Run(SubBody + Dset.Tables[0].Rows[0][5].ToString())));
                    break;
            }

            // Applied in every mode: sender date and name, and type 1 checks the first radio
            // button while any other value checks the second.
            SenderDate.Text = Dset.Tables[0].Rows[0][6].ToString();
            SenderName.Text = Dset.Tables[0].Rows[0][7].ToString();
            if (Convert.ToInt32(Dset.Tables[0].Rows[0][9]) == 1)
                MessageTypeIn1.IsChecked = true;
            else
                MessageTypeIn2.IsChecked = true;
        }

        /// <summary>
        /// Aborts the current worker, if any, and forgets it. AutoComplete and Send both catch
        /// ThreadAbortException and return quietly.
        /// </summary>
        private void ThStop()
        {
            if (th != null)
            {
                th.Abort();
                th = null;
            }
        }

        /// <summary>
        /// Adds a recipient to the model and to the panel as a styled chip. There is no duplicate
        /// check. In compose mode the chip goes just before the panel's last child, so that child
        /// stays last, and the panel must already have at least one child or Insert receives -1.
        /// </summary>
        public void RecipientAdd(MessageRecipientInfo ri)
        {
            MessageModel.Recipients.Add(ri);
            Control c = new Control();
            c.DataContext = ri;
            if (IsWrite)
            {
                c.Style = (Style)this.Resources["Style_WriteRecipientButton"];
                WriteRecipientPanel.Children.Insert(WriteRecipientPanel.Children.Count - 1, c);
            }
            else
            {
                c.Style = (Style)this.Resources["Style_ReadRecipientButton"];
                ReadRecipientPanel.Children.Add(c);
            }
        }

        /// <summary>
        /// Backspace in an empty input removes the last recipient chip, which is the child at
        /// Count-2 because the last child stays at the end. Enter, space or the Oem1 key, usually
        /// the semicolon key, commits the typed text.
        /// </summary>
        private void WriteRecipientIn_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back && WriteRecipientPanel.Children.Count > 1)
            {
                if (WriteRecipientIn.Text.Length == 0)
                {
                    Obj_Del(WriteRecipientPanel.Children[WriteRecipientPanel.Children.Count - 2]);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Return || e.Key.ToString().Equals("Oem1") || e.Key == Key.Space)
            {
                // Strips spaces and colons. Text of two or more characters is then looked up on
                // the worker thread, and the input is cleared straight away.
                WriteRecipientIn.Text = WriteRecipientIn.Text.Replace(" ", "").Replace(":", "");
                if (WriteRecipientIn.Text.Length > 1)
                {
                    ThStop();
                    th = new Thread(AutoComplete);
                    th.Start(new String[] { WriteRecipientIn.Text });
                    WriteRecipientIn.Text = "";
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Splits dropped text on ';' and looks up each piece as a recipient on the worker thread,
        /// replacing any lookup already running.
        /// </summary>
        private void RecipientPanel_Drop(object sender, DragEventArgs e)
        {
            String[] Sip = e.Data.GetData("Text").ToString().Split(';');
            e.Handled = true;

            ThStop();
            th = new Thread(AutoComplete);
            th.Start(Sip);
        }

        /// <summary>
        /// Runs on the worker thread. For each entry it calls the auto-complete service and adds
        /// every matching row as a recipient. RecipientAdd touches UI panels, so it is marshalled
        /// through Dispatcher.Invoke. Invoke waits for the lambda, so the captured j still holds
        /// the current row index when it runs.
        /// </summary>
        private void AutoComplete(object o)
        {
            String[] Sip = (String[])o;
            try
            {
                for (int i = 0; i < Sip.Length; i++)
                {
                    // Entries shorter than two characters are skipped without calling the service.
                    if (Sip[i] == "" || Sip[i].Length < 2)
                        continue;

                    DataSet ds = WebAccess.GetData(AddinSetting.Setting.WebServiceURL + "GetAutoCoplate", new MessageRecipientInfo()
                                   {
                                       UserSip = Sip[i],
                                       Lang = App.ViewModel.RootItem.Model.Lang,
                                       SelfSip = AddinSetting.LogModel.SelfSip,
                                       Version = AddinSetting.LogModel.Version
                                   });

                    if (ds.Tables.Count > 0)
                    {
                        for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                RecipientAdd(new MessageRecipientInfo() { UserSip = ds.Tables[0].Rows[j][0].ToString(), DisplayName = ds.Tables[0].Rows[j][1].ToString() });
                            }));
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                return;
            }
            catch( Exception e)
            {
                // Other errors are logged only. Lookups after the failing one are not attempted.
                Log.Write(e, AddinSetting.LogModel);
            }
        }

        /// <summary>
        /// Adds attachments from a multi-select open dialog. Every selected file is opened to read
        /// its length, and if opening fails, a notice is shown and none of them are added.
        /// </summary>
        private void Bt_FileAdd_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog();
            op.Multiselect = true;
            if ((bool)op.ShowDialog(this))
            {
                Stream[] s = null;
                try
                {
                    s = op.OpenFiles();
                }
                catch
                {
                    MessageBox.Show(this, AddinSetting.Setting.Lang_OpenError, AddinSetting.Setting.Lang_Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                String[] Sp = op.FileNames;
                for (int i = 0; i < s.Length; i++)
                {
                    MessageFileInfo fi = new MessageFileInfo();
                    String[] Sp2 = Sp[i].Split('\\');
                    // Splits at the last backslash. For example, C:\docs\a.txt gives the name
                    // a.txt and the path C:\docs\.
                    fi.FileName = Sp2[Sp2.Length - 1];
                    fi.FilePath = Sp[i].Replace(Sp2[Sp2.Length - 1], "");
                    fi.FileSize = s[i].Length;
                    // Each stream is closed as soon as its length is read, so the file is not kept
                    // locked.
                    s[i].Close();
                    FileAdd(fi);
                }
            }
        }

        /// <summary>
        /// Adds dropped files as attachments. Non-file data is rejected. A dropped folder shows a
        /// notice and stops the loop, but files earlier in the list stay added.
        /// </summary>
        private void FilePanel_PreviewDrop(object sender, DragEventArgs e)
        {
            FileStream fs = null;

            if (!e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            String[] Files = (string[])e.Data.GetData(DataFormats.FileDrop);
            for (int i = 0; i < Files.Length; i++)
            {
                if (!File.Exists(Files[i]))
                {
                    MessageBox.Show(this, AddinSetting.Setting.Lang_DropFolder, AddinSetting.Setting.Lang_Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                MessageFileInfo fi = new MessageFileInfo();
                String[] Sp2 = Files[i].Split('\\');
                fi.FileName = Sp2[Sp2.Length - 1];
                fi.FilePath = Files[i].Replace(Sp2[Sp2.Length - 1], "");
                // Opens the file read-only just to get its size, then closes it.
                fs = File.Open(Files[i], FileMode.Open, FileAccess.Read);
                fi.FileSize = fs.Length;
                fs.Close();
                FileAdd(fi);
            }
        }

        /// <summary>
        /// Shows the no-drop cursor for anything that is not a file drop.
        /// </summary>
        private void FilePanel_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop, false))
                e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// Adds an attachment to the model and as a chip in the panel for the current mode. A file
        /// with the same name and path as one already listed is ignored.
        /// </summary>
        public void FileAdd(MessageFileInfo fi)
        {
            if (MessageModel.Files.Where(s => s.FileName == fi.FileName && s.FilePath == fi.FilePath).Count() > 0)
                return;

            MessageModel.Files.Add(fi);
            Control c = new Control();
            c.DataContext = fi;
            if (IsWrite)
            {
                c.Style = (Style)this.Resources["Style_WriteFileButton"];
                WriteFilePanel.Children.Add(c);
            }
            else
            {
                c.Style = (Style)this.Resources["Style_ReadFileButton"];
                ReadFilePanel.Children.Add(c);
            }
        }

        /// <summary>
        /// The delete icon sits inside the chip's template. Its parent's TemplatedParent is the
        /// chip Control created by RecipientAdd or FileAdd.
        /// </summary>
        private void DelIcon_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement t = ((FrameworkElement)sender).Parent as FrameworkElement;
            UIElement Owner = t.TemplatedParent as UIElement;

            if (Owner != null)
                Obj_Del(Owner);
        }

        /// <summary>
        /// Removes a chip from both compose panels, which does nothing for the panel that does not
        /// contain it. It then removes the chip's DataContext, matched by reference, from whichever
        /// model list holds it.
        /// </summary>
        private void Obj_Del(object sender)
        {
            FrameworkElement d = (FrameworkElement)sender;

            WriteRecipientPanel.Children.Remove(d);
            WriteFilePanel.Children.Remove(d);

            object TempModel = d.DataContext;

            if (MessageModel.Recipients.Where(s => s == TempModel).Count() > 0)
                MessageModel.Recipients.Remove(MessageModel.Recipients.Single(s => s == TempModel));

            if (MessageModel.Files.Where(s => s == TempModel).Count() > 0)
                MessageModel.Files.Remove(MessageModel.Files.Single(s => s == TempModel));

        }

        /// <summary>
        /// Checks that there is at least one recipient and a non-empty body. An empty subject is
        /// sent as a single space. It then shows the busy overlay, sets IsRun and starts Send on
        /// the worker thread.
        /// </summary>
        private void Bt_OK_Click(object sender, RoutedEventArgs e)
        {
            if (MessageModel.Recipients.Count == 0)
            {
                MessageBox.Show(this, AddinSetting.Setting.Lang_RecipientBlank, AddinSetting.Setting.Lang_Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (SubjectIn.Text == "")
                MessageModel.Subject = " ";
            else
                MessageModel.Subject = SubjectIn.Text;

            TextRange textRange = new TextRange(BodyContent.Document.ContentStart, BodyContent.Document.ContentEnd);
            if (textRange.Text == "")
            {
                MessageBox.Show(this, AddinSetting.Setting.Lang_ContentBlank, AddinSetting.Setting.Lang_Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // The body is sent as plain text taken from the whole document, so formatting is not
            // sent.
            MessageModel.BodyContent = textRange.Text;

            if ((bool)MessageTypeIn1.IsChecked)
                MessageModel.MessageType = 1;
            else
                MessageModel.MessageType = 2;

            Hidden_grid.Visibility = Visibility.Visible;
            IsRun = true;

            ThStop();
            th = new Thread(new ThreadStart(Send));
            th.Start();
        }

        /// <summary>
        /// Runs on the worker thread. It uploads the files, maps the returned keys onto the model,
        /// posts the message, then closes the window on the UI thread.
        /// </summary>
        public void Send()
        {
            try
            {
                //파일전송
                String FilesKey = WebAccess.SaveMessageFile(MessageModel.Files, MessageModel, AddinSetting.Setting.WebServiceFileUploadURL, AddinSetting.Setting.CommonServiceURL, App.ViewModel.RootItem.Model.UserKey);

                // An empty key string counts as an upload failure, which the catch below reports.
                if (FilesKey == "")
                    throw new Exception("File Send Error");

                // Keys[0] is the message key, and the rest are keys for newly uploaded files in
                // order. Files with a non-empty MessageKey, as forwarded attachments have, are
                // counted in Cnt and skipped. For example, files [forwarded, A, B] with "M;kA;kB":
                // i=0 gives Cnt=1, i=1 takes Keys[1]=kA, and i=2 takes Keys[2]=kB.
                String[] Keys = FilesKey.Split(';');
                int Cnt = 0;
                for (int i = 0; i < MessageModel.Files.Count; i++)
                {
                    if (MessageModel.Files[i].MessageKey != "")
                    {
                        Cnt++;
                        continue;
                    }
                    MessageModel.Files[i].FileKey = Keys[i + 1 - Cnt];
                }

                MessageModel.MessageKey = Keys[0];
                MessageModel.SelfSip = AddinSetting.LogModel.SelfSip;
                MessageModel.Version = AddinSetting.LogModel.Version;
                WebAccess.GetData<MessageSendInfo>(AddinSetting.Setting.WebServiceURL + "SetMessageSend", MessageModel);
                // IsRun is cleared before Close so the Closing handler does not ask whether to
                // abort a send that has already finished.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    IsRun = false;
                    Close();
                }));
            }
            catch (ThreadAbortException)
            {
                return;
            }
            catch (Exception e)
            {
                Log.Write(e, AddinSetting.LogModel);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(this, e.Message, AddinSetting.Setting.Lang_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    Hidden_grid.Visibility = Visibility.Hidden;
                    IsRun = false;
                }));
            }
        }

        /// <summary>
        /// Opens a reply-all window for this message, registers it with the view model, then closes
        /// this one. The Closing handler unregisters this window.
        /// </summary>
        private void Bt_All_Click(object sender, RoutedEventArgs e)
        {
            MessageWindow MW = new MessageWindow(MessageModel.MessageKey, MessageModel.BoxKey, ReturnMessageType.All);
            MW.Show();
            App.ViewModel.MessageWindows.Add(MW);
            this.Close();
        }

        private void Bt_Re_Click(object sender, RoutedEventArgs e)
        {
            MessageWindow MW = new MessageWindow(MessageModel.MessageKey, MessageModel.BoxKey, ReturnMessageType.retrun);
            MW.Show();
            App.ViewModel.MessageWindows.Add(MW);
            this.Close();
        }

        private void Bt_Fe_Click(object sender, RoutedEventArgs e)
        {
            MessageWindow MW = new MessageWindow(MessageModel.MessageKey, MessageModel.BoxKey, ReturnMessageType.Forward);
            MW.Show();
            App.ViewModel.MessageWindows.Add(MW);
            this.Close();
        }

        /// <summary>
        /// Deletes this message through the SetMessageDelete service. Box type 5 asks for
        /// confirmation first, while any other box type deletes at once. The window closes only
        /// after a confirmed delete.
        /// </summary>
        private void Bt_Del_Click(object sender, RoutedEventArgs e)
        {
            MessageLIstItemInfo item = new MessageLIstItemInfo();
            item.MessageKey = MessageModel.MessageKey;
            item.Box = MessageModel.BoxKey;
            item.UserKey = MessageModel.UserKey;
            item.BoxType = MessageModel.BoxType;

            var result = MessageBoxResult.Yes;
            if (item.BoxType == 5)
                result = MessageBox.Show(this, AddinSetting.Setting.Lang_CleanDelete, AddinSetting.Setting.Lang_Information, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

            if (result == MessageBoxResult.Yes)
            {
                item.SelfSip = AddinSetting.LogModel.SelfSip;
                item.Version = AddinSetting.LogModel.Version;
                WebAccess.GetData<List<MessageLIstItemInfo>>(AddinSetting.Setting.WebServiceURL + "SetMessageDelete", new List<MessageLIstItemInfo>() { item });

                this.Close();
            }
        }

        /// <summary>
        /// Closes through the normal Closing checks, so a running send or download is still
        /// handled.
        /// </summary>
        private void Bt_Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

/*
 * Runs the message manager window: a tree of message boxes loaded from the web service, and beside
 * it a paged, searchable list of the messages in the selected box. GetMessageBox builds the tree
 * once from a flat table. Selecting a box puts its key and type into ListData, and GetMessageList
 * copies the filter controls into ListData, posts it, and rebuilds the grid and the page buttons
 * through NumberSet. Context-menu handlers add, rename, delete, clean and restore boxes, and a box
 * name is edited in place until BoxChangeSave or BoxChangeCancel ends the edit. Messages dragged
 * from the grid travel under the data key "MessageItems"; DropChecked decides by box type, and
 * Box_PreviewDrop sends a move, restore or delete request, with every service call carrying
 * LogModel's SelfSip and Version.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using PELREREN.Lync.Common;

using PELREREN.Lync.AddIn.ViewModels;
using System.ComponentModel;
using static PELREREN.Lync.AddIn.Class.AddinSetting;

namespace PELREREN.Lync.AddIn.Windows.Message
{
    /// <summary>
    /// MessageManager.xaml 的交互逻辑
    /// </summary>
    public partial class MessageManager : Window
    {
        #region 變數
        /// <summary>
        /// 資料儲存
        /// </summary>
        private MessageLIstInfo ListData = new MessageLIstInfo();
        /// <summary>
        /// Drag用
        /// </summary>
        private bool IsClickedDrag;
        /// <summary>
        /// 箱子
        /// </summary>
        private MessageBoxViewModel ViewModel;
        /// <summary>
        /// 預覽用
        /// </summary>
        private MessageWindow MessageWin;
        #endregion

        #region IniLoad
        /// <summary>
        /// Order matters here: InitializeComponent creates the named controls that the title text
        /// and GetMessageBox use, and ListData receives the user key and language before any list
        /// request is built from it.
        /// </summary>
        public MessageManager()
        {
            #region InitializeComponent
            InitializeComponent();
            #endregion
            #region 加入事件註冊
            this.Closing += new CancelEventHandler(MessageManager_Closing);
            #endregion
            #region 多國語系
            this.Title = Setting.Lang_Message;
            // Lang_MessageBoxInfoMent is used as a format string, and App.ViewModel.RootItem's
            // display name fills its first placeholder.
            TitleMent.Text = string.Format(Setting.Lang_MessageBoxInfoMent,App.ViewModel.RootItem.Model.Displayname);
            #endregion

            // ListData lives as long as the window and is posted on every list request. Only these
            // two fields are set once; the box, page and filter fields change with the user's
            // choices.
            ListData.UserKey = App.ViewModel.RootItem.Model.UserKey;
            ListData.Lang = App.ViewModel.RootItem.Model.Lang;
            GetMessageBox();
        }
        #endregion

        #region 關閉事件
        /// <summary>
        /// 關閉事件，通知MessageMain關閉
        /// </summary>
        private void MessageManager_Closing(object sender, CancelEventArgs e)
        {
            App.ViewModel.MessageMain = null;
        }
        #endregion

        #region 箱子列表

        /// <summary>
        /// 呼叫箱子
        /// </summary>
        private void GetMessageBox()
        {
            // Unbinds the tree first, then builds a fresh root view model that serves two roles:
            // its Model is the request posted to GetMessageBox, and the root itself is the unseen
            // parent of every top-level box, whose Child list becomes the tree's ItemsSource.
            MessageBox.ItemsSource = null;

            ViewModel = new MessageBoxViewModel();
            ViewModel.Model = new MessageBoxInfo();
            ViewModel.Model.Lang = App.ViewModel.RootItem.Model.Lang;
            ViewModel.Model.UserKey = App.ViewModel.RootItem.Model.UserKey;
            ViewModel.Model.SelfSip = LogModel.SelfSip;
            ViewModel.Model.Version = LogModel.Version;
            DataSet TempData = WebAccess.GetData<MessageBoxInfo>(Setting.WebServiceURL + "GetMessageBox", ViewModel.Model);
            List<MessageBoxViewModel> boxes = new List<MessageBoxViewModel>();
            // Each row is read by position: 0 box key, 1 parent key, 2 name, 3 type as an integer
            // string. Convert.ToInt32 throws if the type is not a number, and nothing in this
            // method catches it.
            foreach (DataRow row in TempData.Tables[0].Rows)
            {
                MessageBoxViewModel box = new MessageBoxViewModel();
                box.Model = new MessageBoxInfo();
                box.Model.BoxKey = row[0].ToString();
                box.Model.BoxPKey = row[1].ToString();
                box.Model.Name = row[2].ToString();
                box.Model.BoxType = Convert.ToInt32(row[3].ToString());
                box.Model.UserKey = ViewModel.Model.UserKey;

                // Types below 5 are built-in boxes: they can take sub-boxes but cannot be renamed,
                // deleted or cleaned. Type 1 gets the receive icon, 2 the send icon, and every
                // other value below 5 the save icon.
                if (box.Model.BoxType < 5)
                {
                    box.BoxAdd = true;
                    box.BoxEdit = false;
                    box.BoxDel = false;
                    box.BoxCleanVisibility = System.Windows.Visibility.Collapsed;

                    if (box.Model.BoxType == 1)
                    {
                        box.IconType = Enum.MessageBoxIconType.Receive;
                    }
                    else if (box.Model.BoxType == 2)
                    {
                        box.IconType = Enum.MessageBoxIconType.Send;
                    }
                    else
                    {
                        box.IconType = Enum.MessageBoxIconType.Save;
                    }
                }
                else if (box.Model.BoxType == 5)
                {
                    // Type 5 is the only box with a clean button and no add, edit or delete. The
                    // restore button and the confirmed delete elsewhere in this window also depend
                    // on this type.
                    box.BoxAdd = false;
                    box.BoxEdit = false;
                    box.BoxDel = false;
                    box.BoxCleanVisibility = System.Windows.Visibility.Visible;

                    box.IconType = Enum.MessageBoxIconType.Clean;
                }
                else
                {
                    // Types above 5 are user boxes that can take sub-boxes and be renamed. BoxDel
                    // keeps the view model's default here, and it is switched off below as soon as
                    // the box gains a child.
                    box.BoxAdd = true;
                    box.BoxEdit = true;

                    box.IconType = Enum.MessageBoxIconType.Custom;
                }

                boxes.Add(box);

                // A parent key of "TOP" hangs the box under the root. Any other parent is looked
                // up with Single among the boxes already read. So the service must list a parent
                // before its children, and box keys must be unique, or Single throws.
                if (box.Model.BoxPKey == "TOP")
                {
                    box.Parent = ViewModel;
                }
                else
                {
                    
                    box.Parent = boxes.Single(s => s.Model.BoxKey == box.Model.BoxPKey);
                }

                // This runs for every row, so the root and every box with at least one child show
                // the expand button and lose their delete option while they have children.
                box.Parent.ExtendButtonVisibility = System.Windows.Visibility.Visible;
                box.Parent.BoxDel = false;
            }

            // Selects the first top-level box before binding. This assumes the rows gave the root
            // at least one child.
            ViewModel.Child[0].IsSelected = true;
            MessageBox.ItemsSource = ViewModel.Child;
        }
        #endregion

        #region List取得

        /// <summary>
        /// 取得資料
        /// </summary>
        public void GetMessageList()
        {
            // This public method is the one place the grid is filled. It clears the grid, copies
            // the search text and filter check boxes into ListData, posts ListData, and rebuilds
            // every row. Any exception, whether from the request or from reading a row, is logged,
            // and the grid keeps whatever rows were added before it.
            try
            {
                MessageListGrid.Items.Clear();

                ListData.Searchtext = SearchTextIn.Text;
                // The three filters map to MessageType 0, 1 and 2. The value 2 is used whenever
                // neither of the first two boxes is checked.
                if (MEssageTypeCh.IsChecked == true)
                {
                    ListData.MessageType = 0;
                }
                else if (MEssageType1Ch.IsChecked == true)
                {
                    ListData.MessageType = 1;
                }
                else
                {
                    ListData.MessageType = 2;
                }
                // A checked Unread box asks for unread messages only.
                ListData.UnRead = UnReadCh.IsChecked == true;

                ListData.SelfSip = LogModel.SelfSip;
                ListData.Version = LogModel.Version;
                DataSet tempData = WebAccess.GetData<MessageLIstInfo>(Setting.WebServiceURL + "GetMessageList", ListData);

                // Table 1 holds a single value, the page count. It must be set before NumberSet,
                // which builds the page buttons from Page and MaxPage.
                ListData.MaxPage = Convert.ToInt32(tempData.Tables[1].Rows[0][0]);

                NumberSet();

                // Table 2 is optional. When present, each of its rows is one message key and one
                // name, and repeated keys collect their names in row order.
                Dictionary<string, List<string>> recipients = new Dictionary<string, List<string>>();

                if (tempData.Tables.Count > 2)
                {
                    foreach (DataRow row in tempData.Tables[2].Rows)
                    {
                        if (!recipients.ContainsKey(row[0].ToString()))
                        {
                            recipients.Add(row[0].ToString(), new List<string>());
                        }

                        recipients[row[0].ToString()].Add(row[1].ToString());
                    }
                }

                // Rows of table 0 are read by position: 0 number, 1 message key, 2 name, 3
                // subject, 4 send date, 5 file count, 6 read flag, 7 box type, 8 box, 9 message
                // type.
                foreach (DataRow row in tempData.Tables[0].Rows)
                {
                    MessageLIstItemInfo item = new MessageLIstItemInfo();
                    item.Num = Convert.ToInt32(row[0]);
                    item.MessageKey = row[1].ToString();
                    item.Name = row[2].ToString();

                    // Once any recipients came back, every message needs an entry, or the lookup
                    // throws and the catch logs it. A single name replaces the name column as is;
                    // for names A, B and C, the text is Lang_RecipientCount formatted with A and
                    // 2.
                    if (recipients.Count > 0)
                    {
                        if (recipients[item.MessageKey].Count == 1)
                        {
                            item.Name = recipients[item.MessageKey][0];
                        }
                        else
                        {
                            item.Name = string.Format(Setting.Lang_RecipientCount, recipients[item.MessageKey][0], (recipients[item.MessageKey].Count - 1));
                        }
                    }

                    item.Subject = row[3].ToString();
                    item.SendDate = row[4].ToString();
                    item.FileCount = Convert.ToInt32(row[5]);
                    item.IsRead = Convert.ToInt32(row[6]);
                    item.BoxType = Convert.ToInt32(row[7]);
                    item.Box = row[8].ToString();
                    item.MessageType = Convert.ToInt32(row[9]);
                    item.UserKey = App.ViewModel.RootItem.Model.UserKey;
                    MessageListGrid.Items.Add(item);
                }
            }
            catch (Exception err)
            {
                Log.Write(err, LogModel);
            }
        }
        #endregion

        #region 按鈕 右鍵Box

        #region 新增
        /// <summary>
        /// 新增建
        /// </summary>
        private void AddItem_MenuClick(object sender, RoutedEventArgs e)
        {
            // The menu item's DataContext is the right-clicked box. It is expanded, and it loses
            // its delete option because it now gets a child.
            MessageBoxViewModel TempViewModel = (sender as MenuItem).DataContext as MessageBoxViewModel;

            TempViewModel.ExtendButtonVisibility = System.Windows.Visibility.Visible;
            TempViewModel.IsExtend = true;
            TempViewModel.BoxDel = false;

            MessageBoxViewModel newBox = new MessageBoxViewModel();
            // The box is not sent to the service yet. Its empty Name marks it as new, so
            // BoxChangeSave adds it and BoxChangeCancel removes it.
            newBox.Model.BoxKey = Setting.TimeKey;
            // The parent key goes into the model, so the add request that BoxChangeSave sends
            // later says where the box belongs.
            newBox.Model.BoxPKey = TempViewModel.Model.BoxKey;
            if (TempViewModel.Model.BoxType < 5)
            {
                // A sub-box of a built-in box gets the parent type plus 5, for example 1 becomes
                // 6. A sub-box of a custom box copies the parent type. Either way the value modulo
                // 5 matches the root, which is what DropChecked compares.
                newBox.Model.BoxType = TempViewModel.Model.BoxType + 5;
            }
            else
            {
                newBox.Model.BoxType = TempViewModel.Model.BoxType;
            }
            newBox.Model.Lang = TempViewModel.Model.Lang;
            newBox.Model.UserKey = TempViewModel.Model.UserKey;

            // Opens the name editor at once. Enter, Escape or leaving the field then ends the edit
            // through BoxChangeSave or BoxChangeCancel.
            newBox.EditBoxCleanVisibility = System.Windows.Visibility.Visible;

            // Setting Parent is what puts the new box in the tree. BoxChangeCancel undoes this by
            // setting Parent to null.
            newBox.Parent = TempViewModel;
        }
        #endregion

        #region 編輯
        /// <summary>
        /// 編輯
        /// </summary>
        private void EditItem_MenuClick(object sender, RoutedEventArgs e)
        {
            // Only opens the name editor. Nothing is sent until EditTextBox_KeyDown or
            // EditTextBox_LostFocus saves or cancels.
            MessageBoxViewModel TempViewModel = (sender as MenuItem).DataContext as MessageBoxViewModel;
            TempViewModel.EditBoxCleanVisibility = System.Windows.Visibility.Visible;
        }
        #endregion

        #region 刪除
        /// <summary>
        /// 刪除
        /// </summary>
        private void DelItem_MenuClick(object sender, RoutedEventArgs e)
        {
            MessageBoxViewModel TempViewModel = (sender as MenuItem).DataContext as MessageBoxViewModel;
            // The name is cleared first so that BoxChangeCancel treats the box as new and takes it
            // out of the tree before the delete request goes out.
            TempViewModel.Model.Name = "";
            BoxChangeCancel(TempViewModel);

            TempViewModel.Model.SelfSip = LogModel.SelfSip;
            TempViewModel.Model.Version = LogModel.Version;
            // The delete request goes out after the box has left the tree. Its returned DataSet is
            // not read, and neither the tree nor the list is reloaded.
            WebAccess.GetData<MessageBoxInfo>(Setting.WebServiceURL + "GetMessageBoxDel", TempViewModel.Model);
        }
        #endregion

        #region 回復
        /// <summary>
        /// 回復
        /// </summary>
        private void RestoreItem_MenuClick(object sender, RoutedEventArgs e)
        {
            // Sends one item as a single-element list to SetMessageRestore, carrying only the user
            // key, BoxType 0 and the client fields rather than any selected messages, then reloads
            // the list.
            MessageLIstItemInfo item = new MessageLIstItemInfo();

            item.UserKey = App.ViewModel.RootItem.Model.UserKey;
            item.BoxType = 0;
            item.SelfSip = LogModel.SelfSip;
            item.Version = LogModel.Version;
            WebAccess.GetData<List<MessageLIstItemInfo>>(Setting.WebServiceURL + "SetMessageRestore", new List<MessageLIstItemInfo> { item });
            GetMessageList();
        }
        #endregion

        #region 清空
        /// <summary>
        /// 清空
        /// </summary>
        private void CleanItem_MenuClick(object sender, RoutedEventArgs e)
        {
            // The tree control in this window is named MessageBox, so the dialog class is written
            // with its full namespace. Nothing is sent unless the user answers Yes.
            MessageBoxResult result = System.Windows.MessageBox.Show(this, Setting.Lang_CleanDelete, Setting.Lang_Information, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (result == MessageBoxResult.Yes)
            {
                MessageBoxViewModel TempViewModel = (sender as MenuItem).DataContext as MessageBoxViewModel;

                TempViewModel.Model.SelfSip = LogModel.SelfSip;
                TempViewModel.Model.Version = LogModel.Version;
                DataSet TempData = WebAccess.GetData<MessageBoxInfo>(Setting.WebServiceURL + "GetMessageClean", TempViewModel.Model);
                // The clean counts as done when the returned DataSet has at least one table. The
                // list is reloaded either way.
                if (TempData.Tables.Count > 0)
                {
                    System.Windows.MessageBox.Show(this, Setting.Lang_BoxCleanComplate, Setting.Lang_Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    System.Windows.MessageBox.Show(this, Setting.Lang_BoxCleanError, Setting.Lang_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                GetMessageList();
            }
        }
        #endregion

        #region 編輯離開
        /// <summary>
        /// 編輯離開
        /// </summary>
        private void EditTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // DataContext is checked for null before use. If focus is lost right after Enter
            // saved, the text now equals Name, so the call falls to BoxChangeCancel, which for a
            // named box only hides the editor.
            MessageBoxViewModel TempViewModel = (sender as TextBox).DataContext as MessageBoxViewModel;
            if (TempViewModel != null)
            {
                // Like Enter, an empty text cancels: a new box is dropped and an existing box keeps
                // its name. Any other text that differs from the current name is saved.
                if ((sender as TextBox).Text.Length > 0 && (sender as TextBox).Text != TempViewModel.Model.Name)
                {
                    BoxChangeSave(TempViewModel, (sender as TextBox).Text);
                }
                else
                {
                    BoxChangeCancel(TempViewModel);
                }
            }
        }
        #endregion

        #region 編輯結束
        /// <summary>
        /// 編輯結束
        /// </summary>
        private void EditTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            MessageBoxViewModel TempViewModel = (sender as TextBox).DataContext as MessageBoxViewModel;

            // Unlike leaving the field, Enter saves any non-empty text even when it equals the
            // current name, and that sends an update request. Keys other than Enter and Escape do
            // nothing here.
            if (e.Key == Key.Return)
            {
                if ((sender as TextBox).Text.Length > 0)
                {
                    BoxChangeSave(TempViewModel, (sender as TextBox).Text);
                }
                else
                {
                    BoxChangeCancel(TempViewModel);
                }
            }
            else if (e.Key == Key.Escape)
            {
                // Escape always cancels, whatever text was typed.
                BoxChangeCancel(TempViewModel);
            }
        }
        #endregion

        #region 動作Function
        /// <summary>
        /// 存檔
        /// </summary>
        private void BoxChangeSave(MessageBoxViewModel TempViewModel, string newName)
        {
            // isNew must be read before Name is overwritten, because an empty Name marks a box
            // that AddItem_MenuClick created. For example, a new box named "Work" is added, while
            // renaming an existing box to "Work" updates it.
            Boolean isNew = (TempViewModel.Model.Name == "");

            TempViewModel.Model.Name = newName;
            TempViewModel.Model.SelfSip = LogModel.SelfSip;
            TempViewModel.Model.Version = LogModel.Version;

            if (isNew)
            {
                WebAccess.GetData<MessageBoxInfo>(Setting.WebServiceURL + "GetMessageBoxAdd", TempViewModel.Model);
            }
            else
            {
                WebAccess.GetData<MessageBoxInfo>(Setting.WebServiceURL + "GetMessageBoxUpdate", TempViewModel.Model);
            }
            // Only the editor is hidden afterwards. The tree is not reloaded, so a new box keeps
            // the key that AddItem_MenuClick gave it, and the service result is not read.
            TempViewModel.EditBoxCleanVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void BoxChangeCancel(MessageBoxViewModel TempViewModel)
        {
            // An empty Name means the box was never saved, or that DelItem_MenuClick cleared it.
            // In both cases the box is unlinked from its parent instead of only closing the
            // editor.
            if (TempViewModel.Model.Name == "")
            {
                //移除新建物件
                MessageBoxViewModel ParentView = TempViewModel.Parent;

                TempViewModel.Parent = null;

                // If the removed box was the last child, the parent loses its expand button and
                // collapses. Only a user box, type above 5, gets its delete option back, since
                // built-in boxes and type 5 never allow delete.
                if (ParentView.Child.Count == 0)
                {
                    ParentView.ExtendButtonVisibility = Visibility.Hidden;
                    ParentView.IsExtend = false;
                    if (ParentView.Model.BoxType > 5)
                    {
                        ParentView.BoxDel = true;
                    }
                }
            }
            else
            {
                TempViewModel.EditBoxCleanVisibility = Visibility.Collapsed;
            }
        }
        #endregion
        #endregion

        #region 更動範圍大小

        /// <summary>
        /// List
        /// </summary>
        private void MessageListGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The subject column takes whatever width the other four columns and 28 more pixels
            // leave, but never less than 150. With a 600-wide grid and columns of 50, 120, 165 and
            // 25, that gives 600 - 388 = 212.
            double fixedWidth = MessageTypeColumn.ActualWidth + SenderColumn.ActualWidth + DateColumn.ActualWidth + FileColumn.ActualWidth + 28;
            if (MessageListGrid.ActualWidth - fixedWidth < 150)
            {
                SubjectColumn.Width = 150;
            }
            else
            {
                SubjectColumn.Width = MessageListGrid.ActualWidth - fixedWidth;
            }
        }

        /// <summary>
        /// 附加檔案
        /// </summary>
        private void File_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each of these columns is pinned whenever its size changes, so a resize snaps back:
            // attachments 25, type 50, date 165.
            FileColumn.Width = 25;
        }

        /// <summary>
        /// 信件種類
        /// </summary>
        private void MessageType_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MessageTypeColumn.Width = 50;
        }

        /// <summary>
        /// 傳送者
        /// </summary>
        private void Sender_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The sender column may be resized, but only between 60 and 120. A width inside that
            // range is left alone.
            if (e.NewSize.Width > 120)
            {
                SenderColumn.Width = 120;
            }
            else if (e.NewSize.Width < 60)
            {
                SenderColumn.Width = 60;
            }
        }

        /// <summary>
        /// 時間
        /// </summary>
        private void Date_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DateColumn.Width = 165;
        }
        #endregion

        #region 分頁功能
        /// <summary>
        /// Page buttons come in groups of five. The button text picks the page: "&lt;&lt;" the
        /// first, "&gt;&gt;" the last, and any other text is parsed as a page number, so each
        /// numbered button must show an integer.
        /// </summary>
        private void Num_Click(Object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            string c = b.Content.ToString();
            switch (c)
            {
                case "<<":
                    ListData.Page = 1;
                    break;
                case "<":
                    // Goes to the first page of the previous group. Page 7 gives 7 - (5 + 1) = 1,
                    // and page 13 gives 13 - (5 + 2) = 6.
                    ListData.Page = ListData.Page - (5 + (ListData.Page - 1) % 5);
                    break;
                case ">>":
                    ListData.Page = ListData.MaxPage;
                    break;
                case ">":
                    // Goes to the first page of the next group. Page 7 gives 7 + (5 - 1) = 11, and
                    // page 3 gives 3 + (5 - 2) = 6.
                    ListData.Page = ListData.Page + (5 - (ListData.Page - 1) % 5);
                    break;
                default:
                    ListData.Page = Convert.ToInt32(c);
                    break;
            }
            // The page is only requested here. NumberSet runs inside GetMessageList, after MaxPage
            // comes back.
            GetMessageList();
        }

        /// <summary>
        /// 頁碼設定
        /// </summary>
        private void NumberSet()
        {
            // number starts at the page just before the current group. For page 7 with MaxPage 8
            // it is 5, so the buttons read 6, 7 and 8, with 7 in bold blue and Num4 and Num5
            // collapsed. Each button steps number before its checks, and the chain stops at the
            // first button equal to MaxPage.
            int number = (ListData.Page - 1) / 5 * 5;
            Num1.Content = ++number;
            Num1.Visibility = System.Windows.Visibility.Visible;
            // This compares the page with the number just shown on Num1, since ++number has already
            // stepped it.
            if (ListData.Page == number)
            {
                Num1.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
                Num1.FontWeight = System.Windows.FontWeights.Bold;
            }
            else
            {
                Num1.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                Num1.FontWeight = System.Windows.FontWeights.Normal;
            }

            if (number == ListData.MaxPage)
            {
                Num2.Visibility = System.Windows.Visibility.Collapsed;
                Num3.Visibility = System.Windows.Visibility.Collapsed;
                Num4.Visibility = System.Windows.Visibility.Collapsed;
                Num5.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                Num2.Content = ++number;
                Num2.Visibility = System.Windows.Visibility.Visible;
                if (ListData.Page == number)
                {
                    Num2.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
                    Num2.FontWeight = System.Windows.FontWeights.Bold;
                }
                else
                {
                    Num2.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                    Num2.FontWeight = System.Windows.FontWeights.Normal;
                }

                if (number == ListData.MaxPage)
                {
                    Num3.Visibility = System.Windows.Visibility.Collapsed;
                    Num4.Visibility = System.Windows.Visibility.Collapsed;
                    Num5.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    Num3.Content = ++number;
                    Num3.Visibility = System.Windows.Visibility.Visible;
                    if (ListData.Page == number)
                    {
                        Num3.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
                        Num3.FontWeight = System.Windows.FontWeights.Bold;
                    }
                    else
                    {
                        Num3.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                        Num3.FontWeight = System.Windows.FontWeights.Normal;
                    }

                    if (number == ListData.MaxPage)
                    {
                        Num4.Visibility = System.Windows.Visibility.Collapsed;
                        Num5.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        Num4.Content = ++number;
                        Num4.Visibility = System.Windows.Visibility.Visible;
                        if (ListData.Page == number)
                        {
                            Num4.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
                            Num4.FontWeight = System.Windows.FontWeights.Bold;
                        }
                        else
                        {
                            Num4.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                            Num4.FontWeight = System.Windows.FontWeights.Normal;
                        }

                        if (number == ListData.MaxPage)
                        {
                            Num5.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            Num5.Content = ++number;
                            Num5.Visibility = System.Windows.Visibility.Visible;
                            if (ListData.Page == number)
                            {
                                Num5.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
                                Num5.FontWeight = System.Windows.FontWeights.Bold;
                            }
                            else
                            {
                                Num5.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                                Num5.FontWeight = System.Windows.FontWeights.Normal;
                            }
                        }
                    }
                }
            }
            // NumF hides on page 1 and NumL on the last page. NumP hides while the page is within
            // 1 to 5.
            if (ListData.Page == 1)
            {
                NumF.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                NumF.Visibility = System.Windows.Visibility.Visible;
            }
            if (ListData.Page == ListData.MaxPage)
            {
                NumL.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                NumL.Visibility = System.Windows.Visibility.Visible;
            }

            if (ListData.Page <= 5)
            {
                NumP.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                NumP.Visibility = System.Windows.Visibility.Visible;
            }

            // Hides ">" on the last group of five. MaxPage 12 hides it from page 11 on, MaxPage 10
            // from page 6 on.
            if ((ListData.Page - 1) / 5 == (ListData.MaxPage - 1) / 5)
            {
                NumN.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                NumN.Visibility = System.Windows.Visibility.Visible;
            }
        }
        #endregion

        #region 查詢事件

        /// <summary>
        /// 輸入框顯示控制
        /// </summary>
        private void SearchTextIn_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The placeholder SearchP is shown whenever the text becomes empty, even while the
            // field still has focus.
            if (SearchTextIn.Text.Length > 0)
            {
                SearchP.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                SearchP.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// 輸入框顯示控制
        /// </summary>
        private void SearchTextIn_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Wired to IsKeyboardFocusedChanged: while the field has keyboard focus the placeholder
            // is hidden; without it, the placeholder shows only for empty text.
            if (e.NewValue as System.Nullable<bool> == true)
            {
                SearchP.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (SearchTextIn.Text.Length == 0)
            {
                SearchP.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                SearchP.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Enter searches at once. The search keeps ListData.Page as it is, so it asks for the page
        /// that was showing.
        /// </summary>
        private void SearchTextIn_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                GetMessageList();
            }
        }

        /// <summary>
        /// 查詢按鈕點選事件
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            GetMessageList();
        }
        #endregion

        #region 箱子選擇
        /// <summary>
        /// 箱子
        /// </summary>
        private void MessageBox_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The selected box sets the key and type for every later list request and starts again
            // at page 1. The name column reads as recipient for type 2 and for 7, which is a
            // sub-box of type 2 (2 + 5).
            ListData.BoxKey = ((MessageBoxViewModel)MessageBox.SelectedItem).Model.BoxKey;
            ListData.BoxType = ((MessageBoxViewModel)MessageBox.SelectedItem).Model.BoxType;
            ListData.Page = 1;
            ListData.Searchtext = "";
            if (ListData.BoxType == 2 || ListData.BoxType == 7)
            {
                SenderColumn.Header = Setting.Lang_Recipient;
            }
            else
            {
                SenderColumn.Header = Setting.Lang_Sender;
            }

            // The restore button appears only while a type 5 box is selected.
            if (((MessageBoxViewModel)e.NewValue).Model.BoxType == 5)
            {
                Bt_Restore.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Bt_Restore.Visibility = System.Windows.Visibility.Collapsed;
            }

            GetMessageList();
        }
        #endregion

        #region Mouse
        #region 預覽
        /// <summary>
        /// The item's preview double-click runs before the grid's own double-click. This handler
        /// builds and registers the window, and MessageListGrid_MouseDoubleClick then shows it.
        /// IsRead changes on the local item only; no request is sent here.
        /// </summary>
        private void Message_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MessageLIstItemInfo item = (MessageLIstItemInfo)(sender as ListViewItem).DataContext;
            item.IsRead = 1;

            MessageWin = new MessageWindow(item.MessageKey, item.Box);
            App.ViewModel.MessageWindows.Add(MessageWin);
        }

        private void MessageListGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double-click that did not land on a message leaves MessageWin null, so nothing
            // opens. The field is cleared after showing, so each window opens once.
            if (MessageWin != null)
            {
                MessageWin.Show();
                MessageWin.Focus();
                MessageWin = null;
            }
        }
        #endregion

        #region Drag
        private void ListViewItem_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsClickedDrag = false;
        }

        /// <summary>
        /// Drags every selected message, not only the one under the mouse. DoDragDrop returns only
        /// when the drag ends, and the flag is cleared afterwards, so one press starts at most one
        /// drag.
        /// </summary>
        private void ListViewItem_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (IsClickedDrag)
            {
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    List<MessageLIstItemInfo> SelectedItems = new List<MessageLIstItemInfo>();
                    for (int i = 0; i < MessageListGrid.SelectedItems.Count; i++)
                    {
                        SelectedItems.Add((MessageLIstItemInfo)MessageListGrid.SelectedItems[i]);
                    }

                    try
                    {
                        // The key "MessageItems" must match the one DropChecked and
                        // Box_PreviewDrop read.
                        DataObject obj = new DataObject("MessageItems", SelectedItems);
                        DragDrop.DoDragDrop(this, obj, DragDropEffects.Copy | DragDropEffects.Scroll);
                    }
                    catch (Exception err)
                    {
                        Log.Write(err, LogModel);
                    }
                    IsClickedDrag = false;
                }
            }
        }

        /// <summary>
        /// Pressing the left button on a message arms the drag. The next mouse move with the button
        /// still down starts it.
        /// </summary>
        private void ListViewItem_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsClickedDrag = true;
        }
        #endregion
        #endregion

        #region Drop

        /// <summary>
        /// Drag-over and drag-enter run the same check, so a box that would refuse the drop shows
        /// the no-drop cursor.
        /// </summary>
        private void Box_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (!DropChecked(sender, e))
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void Box_PreviewDragEnter(object sender, DragEventArgs e)
        {
            if (!DropChecked(sender, e))
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// The target is compared with the box currently selected in the tree, which is where the
        /// dragged messages came from. Data without a non-empty "MessageItems" list is refused.
        /// </summary>
        private Boolean DropChecked(object sender, DragEventArgs e)
        {
            List<MessageLIstItemInfo> items = (List<MessageLIstItemInfo>)e.Data.GetData("MessageItems");

            if (items == null || items.Count == 0)
            {
                return false;
            }

            MessageBoxViewModel ViewModelNew = (MessageBoxViewModel)((FrameworkElement)sender).DataContext;
            MessageBoxViewModel ViewModelOld = (MessageBoxViewModel)MessageBox.SelectedItem;

            //判斷原始箱子和目標箱子格式是否一樣
            int targetType = ViewModelNew.Model.BoxType % 5;
            int sourceType = ViewModelOld.Model.BoxType % 5;
            // Types are compared modulo 5, so 1 and 6 match but 2 and 6 do not. A target whose
            // type is a multiple of 5 accepts messages from any other box, and dropping on the
            // source box itself is always refused.
            if (ViewModelNew.Model.BoxKey != ViewModelOld.Model.BoxKey && targetType == 0)
            {
                return true;
            }
            else if (ViewModelNew.Model.BoxKey == ViewModelOld.Model.BoxKey || targetType != sourceType)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// DropChecked runs again on drop, so the request matches what drag-over showed. A drop on
        /// type 5 deletes, a drag out of type 5 restores into the target, and anything else moves;
        /// every request except delete puts the target key in TargetBox.
        /// </summary>
        private void Box_PreviewDrop(object sender, DragEventArgs e)
        {
            if (DropChecked(sender, e))
            {
                List<MessageLIstItemInfo> TempItemInfo = (List<MessageLIstItemInfo>)e.Data.GetData("MessageItems");
                MessageBoxViewModel ViewModelNew = (MessageBoxViewModel)((FrameworkElement)sender).DataContext;
                MessageBoxViewModel ViewModelOld = (MessageBoxViewModel)MessageBox.SelectedItem;

                if (ViewModelNew.Model.BoxType == 5)
                {
                    TempItemInfo.ForEach(s =>
                    {
                        s.SelfSip = LogModel.SelfSip;
                        s.Version = LogModel.Version;
                    });
                    WebAccess.GetData<List<MessageLIstItemInfo>>(Setting.WebServiceURL + "SetMessageDelete", TempItemInfo);
                }
                else
                {
                    TempItemInfo.ForEach(s =>
                    {
                        s.SelfSip = LogModel.SelfSip;
                        s.Version = LogModel.Version;
                        s.TargetBox = ViewModelNew.Model.BoxKey;
                    });
                    if (ViewModelOld.Model.BoxType == 5)
                    {
                        WebAccess.GetData<List<MessageLIstItemInfo>>(Setting.WebServiceURL + "SetMessageRestore", TempItemInfo);
                    }
                    else
                    {
                        WebAccess.GetData<List<MessageLIstItemInfo>>(Setting.WebServiceURL + "SetMessageMove", TempItemInfo);
                    }
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            // A refused drop returns before this point, so the list reloads only after a request
            // was sent.
            GetMessageList();
        }
        #endregion

        #region ~按鈕列~

        /// <summary>
        /// 新建信件
        /// </summary>
        private void Bt_New_Click(object sender, RoutedEventArgs e)
        {
            // The window is shown and then added to App.ViewModel.MessageWindows, as the reply and
            // forward buttons below also do.
            MessageWindow messageWindow = new MessageWindow();
            messageWindow.Show();
            App.ViewModel.MessageWindows.Add(messageWindow);
        }

        /// <summary>
        /// 刪除郵件
        /// </summary>
        private void Bt_Del_Click(object sender, RoutedEventArgs e)
        {
            // All selected messages go out in one request. Only in type 5 does the user confirm
            // first; elsewhere result stays Yes, and the delete is sent at once.
            if (MessageListGrid.SelectedItems.Count == 0)
            {
                System.Windows.MessageBox.Show(this, Setting.Lang_SelectMessage, Setting.Lang_Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                List<MessageLIstItemInfo> SelectedItems = new List<MessageLIstItemInfo>();
                for (int i = 0; i < MessageListGrid.SelectedItems.Count; i++)
                {
                    MessageLIstItemInfo item = (MessageLIstItemInfo)MessageListGrid.SelectedItems[i];
                    item.SelfSip = LogModel.SelfSip;
                    item.Version = LogModel.Version;
                    SelectedItems.Add(item);
                }

                MessageBoxViewModel selectedBox = (MessageBoxViewModel)MessageBox.SelectedItem;
                MessageBoxResult result = MessageBoxResult.Yes;
                if (selectedBox.Model.BoxType == 5)
                {
                    result = System.Windows.MessageBox.Show(this, Setting.Lang_CleanDelete, Setting.Lang_Information, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                }

                if (result == MessageBoxResult.Yes)
                {
                    WebAccess.GetData<List<MessageLIstItemInfo>>(Setting.WebServiceURL + "SetMessageDelete", SelectedItems);
                    GetMessageList();
                }
            }
        }

        /// <summary>
        /// 回復郵件
        /// </summary>
        private void Bt_Restore_Click(object sender, RoutedEventArgs e)
        {
            // The list is rebuilt on every load, so these items carry no TargetBox, unlike
            // messages restored by dragging them onto a box.
            if (MessageListGrid.SelectedItems.Count == 0)
            {
                System.Windows.MessageBox.Show(this, Setting.Lang_SelectMessage, Setting.Lang_Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                List<MessageLIstItemInfo> SelectedItems = new List<MessageLIstItemInfo>();
                for (int i = 0; i < MessageListGrid.SelectedItems.Count; i++)
                {
                    MessageLIstItemInfo item = (MessageLIstItemInfo)MessageListGrid.SelectedItems[i];
                    item.SelfSip = LogModel.SelfSip;
                    item.Version = LogModel.Version;
                    SelectedItems.Add(item);
                }

                WebAccess.GetData<List<MessageLIstItemInfo>>(Setting.WebServiceURL + "SetMessageRestore", SelectedItems);
                GetMessageList();
            }
        }

        /// <summary>
        /// 全部回覆郵件
        /// </summary>
        private void Bt_All_Click(object sender, RoutedEventArgs e)
        {
            if (MessageListGrid.SelectedItems.Count == 0)
            {
                System.Windows.MessageBox.Show(this, Setting.Lang_SelectMessage, Setting.Lang_Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                // Reply-all, reply and forward each use only the first selected message. Each
                // opens a MessageWindow for that message's key and box, and the ReturnMessageType
                // argument is the only difference between the three buttons.
                MessageLIstItemInfo item = (MessageLIstItemInfo)MessageListGrid.SelectedItems[0];

                MessageWindow messageWindow = new MessageWindow(item.MessageKey, item.Box, ReturnMessageType.All);
                messageWindow.Show();
                App.ViewModel.MessageWindows.Add(messageWindow);
            }
        }

        /// <summary>
        /// 回覆郵件
        /// </summary>
        private void Bt_Re_Click(object sender, RoutedEventArgs e)
        {
            if (MessageListGrid.SelectedItems.Count == 0)
            {
                System.Windows.MessageBox.Show(this, Setting.Lang_SelectMessage, Setting.Lang_Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageLIstItemInfo item = (MessageLIstItemInfo)MessageListGrid.SelectedItems[0];

                MessageWindow messageWindow = new MessageWindow(item.MessageKey, item.Box, ReturnMessageType.retrun);
                messageWindow.Show();
                App.ViewModel.MessageWindows.Add(messageWindow);
            }
        }

        /// <summary>
        /// 轉寄郵件
        /// </summary>
        private void Bt_Fe_Click(object sender, RoutedEventArgs e)
        {
            if (MessageListGrid.SelectedItems.Count == 0)
            {
                System.Windows.MessageBox.Show(this, Setting.Lang_SelectMessage, Setting.Lang_Information, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageLIstItemInfo item = (MessageLIstItemInfo)MessageListGrid.SelectedItems[0];

                MessageWindow messageWindow = new MessageWindow(item.MessageKey, item.Box, ReturnMessageType.Forward);
                messageWindow.Show();
                App.ViewModel.MessageWindows.Add(messageWindow);
            }
        }
        #endregion
    }
}

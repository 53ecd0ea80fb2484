using System;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using PELREREN.Lync.AddIn.Class;
using PELREREN.Lync.AddIn.ViewModels;
using PELREREN.Lync.AddIn.Windows.Message;
using PELREREN.Lync.Common;

namespace PELREREN.Lync.AddIn.Windows
{
    /// <summary>
    /// 애드인 화면: 조직도와 하단 메뉴 (쪽지함)
    /// </summary>
    public partial class AddinMain : Window
    {
        public AddinMain()
        {
            InitializeComponent();
            // The window binds to the shared App.ViewModel, the same object that holds MessageMain
            // and the root of the org chart.
            DataContext = App.ViewModel;

            Button MessageMenu = new Button() { Content = AddinSetting.Setting.Lang_Message, Margin = new Thickness(2) };
            MessageMenu.Click += new RoutedEventHandler(MessageMenu_Click);
            MainPanel.MenuItem = new BottomMenuItemsModel() { MessageMenu };
        }

        /// <summary>
        /// 쪽지함 열기 (열려 있으면 그 창)
        /// </summary>
        private void MessageMenu_Click(object sender, RoutedEventArgs e)
        {
            // Only one manager window exists at a time. MessageManager_Closing sets MessageMain
            // back to null, so the next click builds a new one.
            if (App.ViewModel.MessageMain == null)
            {
                App.ViewModel.MessageMain = new MessageManager();
                App.ViewModel.MessageMain.Show();
            }
            App.ViewModel.MessageMain.Activate();
        }

        /// <summary>
        /// 로그인 후: 애드인 로그인, 새 버전이면 업데이트, 조직도 최상위를 불러온다.
        /// </summary>
        public void AddinSetData()
        {
            OrgItemViewModel Root = App.ViewModel.RootItem;
            // Replace removes every "sip:" in the URI, leaving the bare address that is sent as
            // Sip and kept as SelfSip.
            Root.Model.Sip = App.ViewModel.Lync.Self.Contact.Uri.Replace("sip:", "");
            Root.Model.SelfSip = Root.Model.Sip;
            Root.Model.Version = AddinSetting.LogModel.Version;

            DataSet ds = null;
            try
            {
                ds = WebAccess.GetData<OrgItemModel>(AddinSetting.Setting.WebServiceURL + "GetLogin", Root.Model);
            }
            catch (Exception ex)
            {
                Log.Write(ex, AddinSetting.LogModel);
            }

            // A request that throws is only logged above, so it arrives here as a null DataSet and
            // shows the same login error as an empty result.
            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                MessageBox.Show(AddinSetting.Setting.Lang_LoginErrorText, AddinSetting.Setting.Lang_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            DataRow row = ds.Tables[0].Rows[0];
            Root.Model.UserKey = row["key"].ToString();
            Root.Model.Displayname = row["displayname"].ToString();
            Root.Model.Lang = row["lang"].ToString();
            App.ViewModel.SearchItem.Model.Lang = Root.Model.Lang;
            AddinSetting.LogModel.SelfSip = Root.Model.Sip;

            // Version compares component by component, so 1.10 is newer than 1.9. A newer server
            // version starts the updater and ends the process, so SetOrg is not reached.
            if (new Version(row["version"].ToString()) > new Version(AddinSetting.LogModel.Version))
            {
                WebFileAccess.UpdateFileDown();
                Process.Start(AddinSetting.Setting.UserFolder + @"\PELREREN\PELREREN Lync Messenger\" + AddinSetting.Setting.EPUpDateName);
                Environment.Exit(0);
            }

            App.ViewModel.SetOrg(false, Root);
        }

        /// <summary>
        /// 로그아웃 후: 조직도와 검색을 비운다.
        /// </summary>
        public void AddinDelData()
        {
            App.ViewModel.SearchInit();
            App.ViewModel.RootItem.ClearChild();
            App.ViewModel.SearchItem.ClearChild();
            App.ViewModel.OrgAllItem.Clear();
            App.ViewModel.SearchAllItem.Clear();
        }
    }
}

/*
 * Shows an organization tree and a search result list, and loads departments and people from a web
 * service when they are needed. The constructor gives three of its methods to the shared
 * App.ViewModel as callbacks and binds both lists to the children of the view model's root and
 * search items. Expanding an empty node calls SetOrg, and typing two or more characters calls
 * SetSearch. Both methods post a request, then pass the first two tables of the returned DataSet
 * to SetItem. SetItem turns each row into an OrgItemViewModel and appends it to SearchAllItem or
 * OrgAllItem.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Data;
using PELREREN.Lync.Common;
using PELREREN.Lync.AddIn.Class;
using PELREREN.Lync.AddIn.ViewModels;

namespace PELREREN.Lync.AddIn.Controls
{
    /// <summary>
    /// Interaction logic for OrgMain.xaml
    /// </summary>
    public partial class OrgMain : UserControl
    {
        public OrgMain()
        {
            InitializeComponent();

            // All wiring depends on App.ViewModel; without it the lists get no source and no
            // handlers are attached.
            if (App.ViewModel != null)
            {
                // These delegates let view model code call back into this control, for example to
                // clear the search box.
                App.ViewModel.SearchInit = SearchInit;
                App.ViewModel.SetOrg = SetOrg;
                App.ViewModel.SetItem = SetItem;
                OrgCMain.ItemsSource = App.ViewModel.RootItem.Child;
                SearchMain.ItemsSource = App.ViewModel.SearchItem.Child;

                // Both lists share one handler, so expanding a node loads its children the same
                // way in the tree and in the results.
                OrgCMain.AddHandler(OrgItem.ExtendEvent, new RoutedEventHandler(DeptExtend));
                SearchMain.AddHandler(OrgItem.ExtendEvent, new RoutedEventHandler(DeptExtend));
                SearchTextBox.TextChanged += new TextChangedEventHandler(AddinSearchData);
            }
        }

        private void DeptExtend(object o, RoutedEventArgs e)
        {  
            OrgItemViewModel dept =  ((OrgItem)e.OriginalSource).ViewModel;

            // Children are fetched only while the node has none, so a node that is expanded again
            // is not reloaded.
            if (dept.Child.Count == 0)
            {
                // Passing dept.IsSearch keeps children of a search result flagged as search items.
                SetOrg(dept.IsSearch, dept);
            }
        }

        /// <summary>
        /// XAML TextBox Search Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void AddinSearchData(object sender, RoutedEventArgs e)
        {
            // Old results are cleared on every text change, before the code decides which list to
            // show.
            App.ViewModel.SearchItem.ClearChild();
            App.ViewModel.SearchAllItem.Clear();

            // Text of length 0 or 1 shows the tree and sends no request. For example, "a" shows
            // the tree, while "ab" runs a search.
            if (SearchTextBox.Text == "" || SearchTextBox.Text.Length == 1)
            {
                this.OrgCMain.Visibility = Visibility.Visible;
                this.SearchMain.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.OrgCMain.Visibility = Visibility.Collapsed;
                this.SearchMain.Visibility = Visibility.Visible;
                SearchInfo searchModel = new SearchInfo() { SearchText = SearchTextBox.Text, Lang = App.ViewModel.SearchItem.Model.Lang };
                SetSearch(searchModel);
            }
        }

        public void SearchInit()
        {
            this.SearchTextBox.Text  = "";
        }

        /// <summary>
        /// 조직도 하위조직, 인원리스트
        /// </summary>
        /// <param name="pItem">상위조직</param>
        public void SetOrg(bool IsSearch, OrgItemViewModel pItem)
        {
            // The caller's identity and version are stamped on the request model before it is
            // posted.
            pItem.Model.SelfSip = AddinSetting.LogModel.SelfSip;
            pItem.Model.Version = AddinSetting.LogModel.Version;

            DataSet ds = WebAccess.GetData<OrgItemModel>(AddinSetting.Setting.WebServiceURL + "GetOrg" , pItem.Model);
            // A null DataSet adds nothing. Otherwise at least two tables are expected, and rows of
            // Tables[0] are added before those of Tables[1].
            if (ds != null)
            {
                SetItem(ds.Tables[0], IsSearch, pItem);
                SetItem(ds.Tables[1], IsSearch, pItem);
            }
        }

        public void SetSearch(SearchInfo searchInfo)
        {
            searchInfo.SelfSip = AddinSetting.LogModel.SelfSip;
            searchInfo.Version = AddinSetting.LogModel.Version;
            DataSet ds = WebAccess.GetData<SearchInfo>(AddinSetting.Setting.WebServiceURL + "GetSearch", searchInfo);
                
            if (ds!= null)
            {
                SetItem(ds.Tables[0], App.ViewModel.SearchItem.IsSearch, App.ViewModel.SearchItem);
                SetItem(ds.Tables[1], App.ViewModel.SearchItem.IsSearch, App.ViewModel.SearchItem);
            }
        }

        /// <summary>
        /// 조직도 리스트에 아이템 설정
        /// </summary>
        /// <param name="dt">서버에서 불러온 리스트</param>
        /// <param name="PDept">상위조직</param>
        public void SetItem(DataTable dt, bool IsSearch, OrgItemViewModel PDept)
        {
            OrgItemModel model = null;
            OrgItemViewModel item = null;

            // Each row gets a new model and view model, and takes its language from the parent.
            foreach (DataRow dr in dt.Rows)
            {
                model = new OrgItemModel();
                model.Key = dr["key"].ToString();
                model.Sip = dr["address"].ToString();
                model.Lang = PDept.Model.Lang;
                model.Displayname = dr["displayname"].ToString();

                model.Compname = dr["compname"].ToString();
                model.Compcode = dr["compcode"].ToString();

                model.Deptname = dr["deptname"].ToString();
                model.Deptcode = dr["deptcode"].ToString();

                item = new OrgItemViewModel();

                // Type "1" marks a department. Any other value is a person, and only then are the
                // rank, position and phone columns read.
                if (dr["Type"].ToString() == "1")
                {
                    item.IsDept = true;
                    item.Model = model;
                }
                else
                {
                    model.Rank = dr["LevelName"].ToString();
                    model.Position = dr["PositionName"].ToString();
                    model.Officetel = dr["LocationPhone"].ToString();
                    model.Mobile = dr["MobilePhone"].ToString();

                    item.IsDept = false;
                    item.Model = model;
                }

                // A new item starts with its parent's check state.
                item.IsChecked = PDept.IsChecked;
                item.IsSearch = IsSearch;

                // For search items, turning IsSearchExtend off collapses the extend button.
                // Otherwise the count column decides, as for tree items.
                if (IsSearch)
                {
                    if (!AddinSetting.Setting.IsSearchExtend)
                    {
                        item.ExtendButtonVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // A nonzero count shows the button. Zero makes it Hidden, which still
                        // keeps its layout space, while Collapsed does not.
                        item.ExtendButtonVisibility = Convert.ToBoolean(dr["count"]) ? Visibility.Visible : Visibility.Hidden;
                    }
                    App.ViewModel.SearchAllItem.Add(item);
                }
                else
                {
                    item.ExtendButtonVisibility = Convert.ToBoolean(dr["count"]) ? Visibility.Visible : Visibility.Hidden;
                    App.ViewModel.OrgAllItem.Add(item);
                }

                // The parent link is set last, after the item has been added to the flat list.
                item.Parent = PDept;
            }
        }
    }
}

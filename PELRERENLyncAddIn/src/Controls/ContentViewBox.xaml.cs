using System.Windows;
using System.Windows.Controls;
using PELREREN.Lync.AddIn.Class;
using PELREREN.Lync.AddIn.Enum;
using PELREREN.Lync.AddIn.ViewModels;

namespace PELREREN.Lync.AddIn.Controls
{
    /// <summary>
    /// 조직도 보기 방식 선택: 선택한 방식이 ContentViewBaseType과 조직도 아이템 템플릿이 된다.
    /// </summary>
    public partial class ContentViewBox : UserControl
    {
        /// <summary>
        /// 선택한 아이템 템플릿
        /// </summary>
        public static readonly DependencyProperty SelectedTemplateProperty = DependencyProperty.Register("SelectedTemplate", typeof(DataTemplate), typeof(ContentViewBox), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// 선택한 아이템 템플릿
        /// </summary>
        public DataTemplate SelectedTemplate
        {
            get { return (DataTemplate)GetValue(SelectedTemplateProperty); }
            set { SetValue(SelectedTemplateProperty, value); }
        }

        public ContentViewBox()
        {
            InitializeComponent();

            string[] Names = { AddinSetting.Setting.Lang_OrgMainViewStyle1, AddinSetting.Setting.Lang_OrgMainViewStyle2, AddinSetting.Setting.Lang_OrgMainViewStyle3, AddinSetting.Setting.Lang_OrgMainViewStyle4 };
            for (int i = 0; i < Names.Length; i++)
            {
                ContentViewBoxItem Item = new ContentViewBoxItem() { ViewModel = new ContentViewItemViewModel(), ToolTip = Names[i], Tag = (ContentViewType)i };
                Item.ContentTemplate = new DataTemplate() { VisualTree = new FrameworkElementFactory(typeof(TextBlock)) };
                Item.ContentTemplate.VisualTree.SetValue(TextBlock.TextProperty, (i + 1).ToString());
                Item.Selected += new RoutedEventHandler(Item_Selected);
                Items.Children.Add(Item);
            }

            ((ContentViewBoxItem)Items.Children[(int)AddinSetting.Setting.ContentViewBaseType]).IsSelected = true;
        }

        private void Item_Selected(object sender, RoutedEventArgs e)
        {
            ContentViewBoxItem Selected = (ContentViewBoxItem)sender;
            foreach (ContentViewBoxItem Item in Items.Children)
            {
                if (Item != Selected)
                    Item.IsSelected = false;
            }

            AddinSetting.Setting.ContentViewBaseType = (ContentViewType)Selected.Tag;
            SelectedTemplate = (DataTemplate)Resources["Template" + ((int)Selected.Tag + 1)];
        }
    }
}

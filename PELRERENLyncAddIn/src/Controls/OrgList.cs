using System.Windows;
using System.Windows.Controls;

namespace PELREREN.Lync.AddIn.Controls
{
    /// <summary>
    /// 조직도 리스트: OrgItemViewModel마다 OrgItem을 보여주고, 펼친 아이템 아래에 하위를 보여준다.
    /// </summary>
    public sealed class OrgList : ItemsControl
    {
        /// <summary>
        /// 아이템 보기 템플릿 (ContentViewBox에서 선택)
        /// </summary>
        public static readonly DependencyProperty ItemDataTemplateProperty = DependencyProperty.Register("ItemDataTemplate", typeof(DataTemplate), typeof(OrgList), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// 아이템 보기 템플릿
        /// </summary>
        public DataTemplate ItemDataTemplate
        {
            get { return (DataTemplate)GetValue(ItemDataTemplateProperty); }
            set { SetValue(ItemDataTemplateProperty, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            OrgItem item = new OrgItem();
            // The binding keeps each container's template tied to the list's ItemDataTemplate, so
            // changing it on the list reaches existing rows and rows made later.
            item.SetBinding(OrgItem.ItemDataTemplateProperty, new System.Windows.Data.Binding("ItemDataTemplate") { Source = this });
            return item;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // An OrgItem placed directly in Items is used as its own container; any other item,
            // such as a view model, gets a new OrgItem.
            return item is OrgItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The base call runs first, then the container's DataContext is set to the item so its
            // bindings see the view model.
            base.PrepareContainerForItemOverride(element, item);
            ((OrgItem)element).DataContext = item;
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using System.Windows;
using PELREREN.Lync.Common;

namespace PELREREN.Lync.AddIn.ViewModels
{
    /// <summary>
    /// BottomMenuPanel의 메뉴 아이템: 바뀌면 PropertyChanged로 알린다.
    /// </summary>
    public class BottomMenuItemsModel : IBaseModel, IEnumerable<UIElement>
    {
        /// <summary>
        /// The list is only added to; nothing here removes items.
        /// </summary>
        private readonly List<UIElement> items = new List<UIElement>();

        /// <summary>
        /// 메뉴 아이템 추가
        /// </summary>
        public void Add(UIElement item)
        {
            items.Add(item);
            // Every add raises a change named Items, so bound views reload the whole menu.
            OnPropertyChanged("Items");
        }

        public IEnumerator<UIElement> GetEnumerator()
        {
            // Adding an item while this enumerator is in use makes the next MoveNext throw.
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}

using System.Collections.ObjectModel;
using System.Windows;
using PELREREN.Lync.Common;

namespace PELREREN.Lync.AddIn.ViewModels
{
    /// <summary>
    /// 트리 아이템 공통 (조직도, 쪽지함): 상위, 하위, 펼침
    /// </summary>
    public abstract class TreeItemViewModel<T> : IBaseModel where T : TreeItemViewModel<T>
    {
        private T parent;
        /// <summary>
        /// 상위 아이템: 설정하면 이전 상위의 Child에서 빠지고 새 상위의 Child에 들어간다.
        /// </summary>
        public T Parent
        {
            get { return parent; }
            set
            {
                if (parent != null)
                    parent.Child.Remove((T)this);
                parent = value;
                if (parent != null)
                    parent.Child.Add((T)this);
                OnPropertyChanged("Parent");
            }
        }

        /// <summary>
        /// 하위 아이템
        /// </summary>
        public ObservableCollection<T> Child { get; } = new ObservableCollection<T>();

        private bool isExtend = false;
        /// <summary>
        /// 펼침 여부
        /// </summary>
        public bool IsExtend
        {
            get { return isExtend; }
            set { isExtend = value; OnPropertyChanged("IsExtend"); }
        }

        private Visibility extendButtonVisibility = Visibility.Hidden;
        /// <summary>
        /// 펼침 버튼 표시
        /// </summary>
        public Visibility ExtendButtonVisibility
        {
            get { return extendButtonVisibility; }
            set { extendButtonVisibility = value; OnPropertyChanged("ExtendButtonVisibility"); }
        }
    }
}

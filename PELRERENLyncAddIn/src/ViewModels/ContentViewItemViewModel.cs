using System.Windows;
using PELREREN.Lync.Common;

namespace PELREREN.Lync.AddIn.ViewModels
{
    /// <summary>
    /// 보기 방식 선택 아이템 (ContentViewBoxItem)
    /// </summary>
    public class ContentViewItemViewModel : IBaseModel
    {
        private bool isSelected = false;
        /// <summary>
        /// 선택 여부
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        private Visibility isVisibility = Visibility.Visible;
        /// <summary>
        /// 표시 여부
        /// </summary>
        public Visibility IsVisibility
        {
            get { return isVisibility; }
            set { isVisibility = value; OnPropertyChanged("IsVisibility"); }
        }

        private bool isEnable = true;
        /// <summary>
        /// 사용 여부
        /// </summary>
        public bool IsEnable
        {
            get { return isEnable; }
            set { isEnable = value; OnPropertyChanged("IsEnable"); }
        }
    }
}

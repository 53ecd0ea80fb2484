using System.Windows;
using PELREREN.Lync.AddIn.Enum;
using PELREREN.Lync.Common;

namespace PELREREN.Lync.AddIn.ViewModels
{
    /// <summary>
    /// 쪽지함 트리 아이템
    /// </summary>
    public class MessageBoxViewModel : TreeItemViewModel<MessageBoxViewModel>
    {
        /// <summary>
        /// 모델
        /// </summary>
        public MessageBoxInfo Model { get; set; } = new MessageBoxInfo();

        private bool boxAdd = true;
        /// <summary>
        /// 추가 메뉴 사용
        /// </summary>
        public bool BoxAdd
        {
            get { return boxAdd; }
            set { boxAdd = value; OnPropertyChanged("BoxAdd"); }
        }

        private bool boxEdit = true;
        /// <summary>
        /// 수정 메뉴 사용
        /// </summary>
        public bool BoxEdit
        {
            get { return boxEdit; }
            set { boxEdit = value; OnPropertyChanged("BoxEdit"); }
        }

        private bool boxDel = true;
        /// <summary>
        /// 삭제 메뉴 사용
        /// </summary>
        public bool BoxDel
        {
            get { return boxDel; }
            set { boxDel = value; OnPropertyChanged("BoxDel"); }
        }

        private Visibility boxCleanVisibility = Visibility.Collapsed;
        /// <summary>
        /// 복구, 비우기 메뉴 표시 (휴지통)
        /// </summary>
        public Visibility BoxCleanVisibility
        {
            get { return boxCleanVisibility; }
            set { boxCleanVisibility = value; OnPropertyChanged("BoxCleanVisibility"); }
        }

        private Visibility editBoxCleanVisibility = Visibility.Collapsed;
        /// <summary>
        /// 이름 편집 상자 표시
        /// </summary>
        public Visibility EditBoxCleanVisibility
        {
            get { return editBoxCleanVisibility; }
            set { editBoxCleanVisibility = value; OnPropertyChanged("EditBoxCleanVisibility"); }
        }

        private bool isSelected = false;
        /// <summary>
        /// 선택 여부
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        private MessageBoxIconType iconType = MessageBoxIconType.Custom;
        /// <summary>
        /// 아이콘
        /// </summary>
        public MessageBoxIconType IconType
        {
            get { return iconType; }
            set { iconType = value; OnPropertyChanged("IconType"); }
        }
    }
}

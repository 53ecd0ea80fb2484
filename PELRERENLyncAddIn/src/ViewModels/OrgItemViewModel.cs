using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PELREREN.Lync.Common;

namespace PELREREN.Lync.AddIn.ViewModels
{
    /// <summary>
    /// 조직도 아이템 (부서, 사용자)
    /// </summary>
    public class OrgItemViewModel : TreeItemViewModel<OrgItemViewModel>
    {
        private static OrgItemViewModel selectedItem;

        /// <summary>
        /// 모델
        /// </summary>
        public OrgItemModel Model { get; set; }

        /// <summary>
        /// 부서 여부
        /// </summary>
        public bool IsDept { get; set; }

        /// <summary>
        /// 검색 결과 여부
        /// </summary>
        public bool IsSearch { get; set; }

        /// <summary>
        /// 하위 아이템을 모두 뺀다.
        /// </summary>
        public void ClearChild()
        {
            Child.Clear();
        }

        private bool? isChecked = false;
        /// <summary>
        /// 체크 여부: 체크하면 불러온 하위도 같이 체크된다. 상위는 하위가 모두 체크면 true,
        /// 하나도 없으면 false, 그 외에는 null (최상위 아이템은 하위를 따르지 않는다).
        /// </summary>
        public bool? IsChecked
        {
            get { return isChecked; }
            set { SetChecked(value, true); }
        }

        private void SetChecked(bool? value, bool toChild)
        {
            isChecked = value;
            OnPropertyChanged("IsChecked");

            if (toChild && value.HasValue)
            {
                foreach (OrgItemViewModel item in Child)
                    item.SetChecked(value, true);
            }

            if (Parent != null && Parent.Parent != null)
            {
                if (Parent.Child.All(s => s.IsChecked == true))
                    Parent.SetChecked(true, false);
                else if (Parent.Child.All(s => s.IsChecked == false))
                    Parent.SetChecked(false, false);
                else
                    Parent.SetChecked(null, false);
            }
        }

        private bool isSelected = false;
        /// <summary>
        /// 선택 여부: 한 번에 하나만 선택된다.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (value && selectedItem != null && selectedItem != this)
                    selectedItem.IsSelected = false;
                if (value)
                    selectedItem = this;
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        private bool imsEnable = false;
        /// <summary>
        /// 선택된 대화 상대 대화 하기 메뉴 사용
        /// </summary>
        public bool IMSEnable
        {
            get { return imsEnable; }
            set { imsEnable = value; OnPropertyChanged("IMSEnable"); }
        }

        private bool messagesEnable = false;
        /// <summary>
        /// 선택된 대화 상대 쪽지 보내기 메뉴 사용
        /// </summary>
        public bool MessagesEnable
        {
            get { return messagesEnable; }
            set { messagesEnable = value; OnPropertyChanged("MessagesEnable"); }
        }

        /// <summary>
        /// 아이템의 클릭 영역 (OrgItem 템플릿)
        /// </summary>
        public Border PART_HitArea { get; set; }
    }
}

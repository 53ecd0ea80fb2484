using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using Microsoft.Lync.Model;
using PELREREN.Lync.AddIn.Windows.Message;
using PELREREN.Lync.Common;

namespace PELREREN.Lync.AddIn.ViewModels
{
    /// <summary>
    /// 애드인 전체 뷰 모델 (App.ViewModel)
    /// </summary>
    public class AddinViewModel : IBaseModel
    {
        /// <summary>
        /// AddinViewModel 생성자
        /// </summary>
        public AddinViewModel()
        {
            Lync = LyncClient.GetClient();
            Lync.StateChanged += (sender, e) =>
            {
                if (LyncStateEvent != null)
                    LyncStateEvent(e.NewState);
            };
        }

        /// <summary>
        /// Lync 클라이언트
        /// </summary>
        public LyncClient Lync { get; private set; }

        /// <summary>
        /// 보기 타입 ("0": Lync 내장 형, 그 외: 새창 형), 저장된 설정
        /// </summary>
        public string MainViewType
        {
            get { return Properties.Settings.Default.MainViewType; }
        }

        private Action<ClientState> lyncStateEvent;
        /// <summary>
        /// Lync 상태 변경 이벤트: 설정하면 지금 상태를 바로 알린다.
        /// </summary>
        public Action<ClientState> LyncStateEvent
        {
            get { return lyncStateEvent; }
            set
            {
                lyncStateEvent = value;
                if (lyncStateEvent != null)
                    lyncStateEvent(Lync.State);
            }
        }

        private bool addinButtonSelected = false;
        /// <summary>
        /// 애드인 탭 버튼 선택 여부
        /// </summary>
        public bool AddinButtonSelected
        {
            get { return addinButtonSelected; }
            set { addinButtonSelected = value; OnPropertyChanged("AddinButtonSelected"); }
        }

        private Visibility addinMainVisibility = Visibility.Hidden;
        /// <summary>
        /// 애드인 화면 표시
        /// </summary>
        public Visibility AddinMainVisibility
        {
            get { return addinMainVisibility; }
            set { addinMainVisibility = value; OnPropertyChanged("AddinMainVisibility"); }
        }

        private Visibility addinButtonVisibility = Visibility.Hidden;
        /// <summary>
        /// 애드인 탭 버튼 표시
        /// </summary>
        public Visibility AddinButtonVisibility
        {
            get { return addinButtonVisibility; }
            set { addinButtonVisibility = value; OnPropertyChanged("AddinButtonVisibility"); }
        }

        /// <summary>
        /// 검색어 초기화 (OrgMain)
        /// </summary>
        public Action SearchInit { get; set; }

        /// <summary>
        /// 하위 조직, 인원 불러오기 (OrgMain)
        /// </summary>
        public Action<bool, OrgItemViewModel> SetOrg { get; set; }

        /// <summary>
        /// 조직도 리스트에 아이템 설정 (OrgMain)
        /// </summary>
        public Action<DataTable, bool, OrgItemViewModel> SetItem { get; set; }

        /// <summary>
        /// 로그인 사용자, 조직도 최상위
        /// </summary>
        public OrgItemViewModel RootItem { get; } = new OrgItemViewModel() { Model = new OrgItemModel() { Deptcode = "TOP" }, IsDept = true, IsExtend = true };

        /// <summary>
        /// 검색 결과 최상위
        /// </summary>
        public OrgItemViewModel SearchItem { get; } = new OrgItemViewModel() { Model = new OrgItemModel() { Deptcode = "TOP" }, IsDept = true, IsSearch = true, IsExtend = true };

        /// <summary>
        /// 조직도 전체 아이템
        /// </summary>
        public List<OrgItemViewModel> OrgAllItem { get; } = new List<OrgItemViewModel>();

        /// <summary>
        /// 검색 결과 전체 아이템
        /// </summary>
        public List<OrgItemViewModel> SearchAllItem { get; } = new List<OrgItemViewModel>();

        /// <summary>
        /// Lync 대화 상대
        /// </summary>
        public Contact GetContact(string sip)
        {
            return Lync.ContactManager.GetContactByUri(sip);
        }

        /// <summary>
        /// 열린 쪽지 창
        /// </summary>
        public List<MessageWindow> MessageWindows { get; } = new List<MessageWindow>();

        /// <summary>
        /// 열린 쪽지함 창 (없으면 null)
        /// </summary>
        public MessageManager MessageMain { get; set; }
    }
}

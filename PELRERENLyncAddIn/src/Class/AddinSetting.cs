using PELREREN.Lync.AddIn.Enum;
using PELREREN.Lync.Common;
using System;

namespace PELREREN.Lync.AddIn.Class
{
    /// <summary>
    /// <see cref="Class.AddinSetting"/> public class
    /// </summary>
    public class AddinSetting
    {
        /// <summary>
        /// LogModel
        /// </summary>
        public static IBaseModel LogModel = new IBaseModel();

        /// <summary>
        /// EP프로그램 이름
        /// </summary>
        public static string ProName = "SynoLix.exe";


        /// <summary>
        /// Setting
        /// </summary>
        public static AddinSetting Setting { get; set; }

        static AddinSetting()
        {
            Setting = new AddinSetting();
        }

        /// <summary>
        /// AddinSetting 생성자
        /// </summary>
        public AddinSetting()
        {
            Lang_SerachDefaultText = "부서, 이름, 회사, 메일주소, 직책을 찾습니다.";
            Lang_MessageSerachDefaultText = "제목, 내용, 발신인을 찾습니다.";
            Lang_OrgMainViewStyle1 = "기본 보기";
            Lang_OrgMainViewStyle2 = "작은 사진 보기";
            Lang_OrgMainViewStyle3 = "큰 사진 보기";
            Lang_OrgMainViewStyle4 = "가로 보기";
            Lang_LoginErrorText = "Addin에 로그인 할 수 없습니다.";
            Lang_ErrorText = "정보가 잘못되었습니다.";
            Lang_CleanDelete = "휴지통에서 삭제시 복구가 불가 합니다." + Environment.NewLine + "정말로 삭제 하시겠습니까?";
            Lang_Error = "오류";
            Lang_Information = "정보";
            Lang_Message = "쪽지";
            Lang_SelectMessage = "쪽지를 선택 해주세요";
            Lang_NewMessage = "새 쪽지";
            Lang_DelMessage = "삭  제";
            Lang_AllReturnMessage = "전체회신";
            Lang_ReturnMessage = "회  신";
            Lang_ForwardMessage = "전  달";
            Lang_BoxRestore = "복  구";
            Lang_Search = "검색";
            Lang_MessageBoxInfoMent = "{0}님의 쪽지 함";
            Lang_BoxRestoreMenu = "복구";
            Lang_BoxAddMenu = "추가";
            Lang_BoxDelMenu = "삭제";
            Lang_BoxCleanMenu = "비우기";
            Lang_BoxEditMenu = "수정";
            Lang_BoxCleanComplate = "휴지통을 비웠습니다.";
            Lang_BoxCleanError = "장애 발생";
            Lang_BoxDelComplate = "쪽지함을 삭제 하였습니다.";
            Lang_BoxDelError = "장애 발생";
            Lang_BoxAddComplate = "쪽지함을 추가 하였습니다.";
            Lang_BoxAddError = "장애 발생";
            Lang_BoxEditComplate = "쪽지함을 수정 하였습니다.";
            Lang_BoxEditError = "장애 발생";
            Lang_MessageWrite = "쪽지 작성";
            Lang_MessageRead = "쪽지 읽기";
            Lang_Subject = "제목";
            Lang_Content = "본문";
            Lang_Attachment = "첨부파일";
            Lang_Recipient = "받는 사람";
            Lang_SendTime = "보낸 시간";
            Lang_Sender = "보낸 사람";
            Lang_Send = "전송";
            Lang_Exit = "닫기";
            Lang_ReadTime = "읽은 시간";
            Lang_MessageType = "타 입";
            Lang_MessageType1 = "일반";
            Lang_MessageType2 = "업무";
            Lang_MessageTypeAll = "모두";
            Lang_UnRead = "안읽음";
            Lang_SelectedIMSend = "선택된 대화 상대 대화 하기";
            Lang_SelectedMessageSend = "선택된 대화 상대 쪽지 보내기";
            Lang_IMSend = "대화 상대 대화 하기";
            Lang_MessageSend = "대화 상대 쪽지 보내기";
            Lang_RecipientBlank = "수신자를 지정 해주세요.";
            Lang_SubjectBlank = "제목을 입력 해주세요.";
            Lang_ContentBlank = "본문을 입력 해주세요.";
            Lang_LyncNotInstall = "Lync가 설치 되어 있지 않습니다. 먼저 Lync를 설치 후 실행 해주세요";
            Lang_SendClose = "메세지를 전송 중입니다." + Environment.NewLine + "취소하고 종료 하시겠습니까?";
            Lang_Setting = "설정";
            Lang_MailApprovalScanTime = "메일 결재 알림 주기";
            Lang_MessageScanTime = "쪽지 알림 주기";
            Lang_ContentView = "조직도 기본 보기";
            Lang_BaseMessageType = "일반 쪽지 알림 방식";
            Lang_WorkMessageType = "업무 쪽지 알림 방식";
            Lang_OK = "저장";
            Lang_PopUp = "팝업으로 알림";
            Lang_Count = "새로운 쪽지 개수 표시";
            Lang_OKMent = "설정이 저장 되었습니다.";
            Lang_DropFolder = "폴더 끌어 놓기는 지원하지 않습니다.";
            Lang_DownError = "일시적 다운로드 실패! 잠시 후 다시 시도 하세요";
            Lang_Download = "파일을 다운 로드 중 입니다.";
            Lang_AllDown = "일괄다운로드";
            Lang_RecipientCount = "{0}외 {1}명";
            Lang_DownLoadFolder = "첨부 파일 다운로드 위치";
            Lang_DownloadBuutton = "위치 지정";
            Lang_Addin = "내장 형";
            Lang_Dock = "새창 형";
            Lang_ViewType = "보기 타입(새 시작 시 적용)";
            Lang_OpenError = "파일을 다른 프로그램에서 사용 하고 있어 연결할 수 없습니다.";
        }

        private string commonServiceURL = "http://portal.example/";
        /// <summary>
        /// 공통 서비스 URL
        /// </summary>
        public string CommonServiceURL { get { return commonServiceURL; } }

        private string webServiceURL = "lyncaddin/Api/";
        /// <summary>
        /// 웹 서비스 전체 URL
        /// </summary>
        public string WebServiceURL { get { return CommonServiceURL + webServiceURL; } }

        private string webServiceFileUploadURL = "lyncaddin/FileUpload/";
        /// <summary>
        /// 파일 업로드 전체 URL
        /// </summary>
        public string WebServiceFileUploadURL { get { return CommonServiceURL + webServiceFileUploadURL; } }

        private string fileURL = "lyncaddin/Message/";
        /// <summary>
        /// 쪽지 파일 전체 URL
        /// </summary>
        public string FileURL { get { return CommonServiceURL + fileURL; } }

        /// <summary>
        /// 첨부 파일 다운로드 폴더 
        /// </summary>
        public string DownLoadFolder { get; set; }

        private bool isSearchExtend = false;
        /// <summary>
        /// 검색 확장 여부
        /// </summary>
        public bool IsSearchExtend
        {
            get { return isSearchExtend; }
            set { isSearchExtend = value; }
        }

        private bool isRun = false;
        /// <summary>
        /// 기본 애드인 실행 여부
        /// </summary>
        public bool IsRun
        {
            get { return isRun; }
            set { isRun = value; }
        }

        /// <summary> 
        /// 로그 파일 명을 위한 시간 Key
        /// </summary>
        public string TimeKey { get { return DateTime.Now.ToString("yyyyMMddHHmmssfff"); } }

        private string installURL = "LyncAddin/Install/update/";
        private string[] ePUpDateNames = { "EPUpdate.exe", "ICSharpCode.SharpZipLib.dll" };
        private string ePUpDateName = "EPUpdate.exe";
        public string[] EPUpDateNames { get { return ePUpDateNames; } }
        public string EPUpDateName { get { return ePUpDateName; } }


        public string EPUpDateURL { get { return CommonServiceURL + installURL; } }

        private string userFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// User Folder
        /// </summary>
        public string UserFolder { get { return userFolder; } }


        public string ApprovalCount { get; set; }

        public string Mailssocount { get; set; }
        public string Mailcount { get; set; }
        public string MailCountUrl { get; set; }
        public string ApprovalCountUrl { get; set; }
        public ContentViewType ContentViewBaseType { get; set; }
        public int MessageFallingTime { get; set; }
        public int MailApprovalFallingTime { get; set; }
        public int WorkMessageType { get; set; }
        public int BaseMessageType { get; set; }




        #region 언어팩
        #region 기본
        /// <summary>
        /// Lync 미설치 안내 문구
        /// </summary>
        public string Lang_LyncNotInstall { get; set; }
        public string Lang_DownloadBuutton { get; set; }
        /// <summary>
        /// 검색 안내 문구
        /// </summary>
        public string Lang_SerachDefaultText { get; set; }
        /// <summary>
        /// 기본 보기
        /// </summary>
        public string Lang_OrgMainViewStyle1 { get; set; }
        /// <summary>
        /// 작은 사진 보기
        /// </summary>
        public string Lang_OrgMainViewStyle2 { get; set; }
        /// <summary>
        /// 큰사진 보기
        /// </summary>
        public string Lang_OrgMainViewStyle3 { get; set; }
        /// <summary>
        /// 가로 보기
        /// </summary>
        public string Lang_OrgMainViewStyle4 { get; set; }
        public string Lang_LoginErrorText { get; set; }
        public string Lang_ErrorText { get; set; }

        public string Lang_Error { get; set; }
        public string Lang_Information { get; set; }
        #endregion

        #region 쪽지관련
        #region Message Write
        /// <summary>
        /// 쪽지
        /// </summary>
        public string Lang_Message { get; set; }
        /// <summary>
        /// 쪽지 작성
        /// </summary>
        public string Lang_MessageWrite { get; set; }
        /// <summary>
        /// 쪽지 읽기
        /// </summary>
        public string Lang_MessageRead { get; set; }
        /// <summary>
        /// 새쪽지
        /// </summary>
        public string Lang_NewMessage { get; set; }
        /// <summary>
        /// 전체회신
        /// </summary>
        public string Lang_AllReturnMessage { get; set; }
        /// <summary>
        /// 회신
        /// </summary>
        public string Lang_ReturnMessage { get; set; }
        /// <summary>
        /// 전달
        /// </summary>
        public string Lang_ForwardMessage { get; set; }
        /// <summary>
        /// 삭제
        /// </summary>
        public string Lang_DelMessage { get; set; }
        /// <summary>
        /// 검색
        /// </summary>
        public string Lang_Search { get; set; }
        /// <summary>
        /// 검색 안내 문구
        /// </summary>
        public string Lang_MessageSerachDefaultText { get; set; }
        /// <summary>
        /// {0}님의 쪽지 함
        /// </summary>
        public string Lang_MessageBoxInfoMent { get; set; }
        /// <summary>
        /// 추가
        /// </summary>
        public string Lang_BoxAddMenu { get; set; }
        /// <summary>
        /// 삭제
        /// </summary>
        public string Lang_BoxDelMenu { get; set; }
        /// <summary>
        /// 비우기
        /// </summary>
        public string Lang_BoxCleanMenu { get; set; }
        /// <summary>
        /// 수정
        /// </summary>
        public string Lang_BoxEditMenu { get; set; }
        /// <summary>
        /// 휴지통을 비웠습니다.
        /// </summary>
        public string Lang_BoxCleanComplate { get; set; }
        /// <summary>
        /// 비우기 장애 발생
        /// </summary>
        public string Lang_BoxCleanError { get; set; }

        /// <summary>
        /// 쪽지함을 삭제 하였습니다.
        /// </summary>
        public string Lang_BoxDelComplate { get; set; }
        /// <summary>
        /// 삭제 장애 발생
        /// </summary>
        public string Lang_BoxDelError { get; set; }
        /// <summary>
        /// 쪽지함 추가 성공
        /// </summary>
        public string Lang_BoxAddComplate { get; set; }
        /// <summary>
        /// 쪽지함 추가 장애 발생
        /// </summary>
        public string Lang_BoxAddError { get; set; }
        /// <summary>
        /// 쪽지함 수정 성공
        /// </summary>
        public string Lang_BoxEditComplate { get; set; }
        /// <summary>
        /// 쪽지함 수정 장애 발생
        /// </summary>
        public string Lang_BoxEditError { get; set; }
        /// <summary>
        /// 제목
        /// </summary>
        public string Lang_Subject { get; set; }
        /// <summary>
        /// 본문
        /// </summary>
        public string Lang_Content { get; set; }
        /// <summary>
        /// 첨부파일
        /// </summary>
        public string Lang_Attachment { get; set; }
        /// <summary>
        /// 받는사람
        /// </summary>
        public string Lang_Recipient { get; set; }
        /// <summary>
        /// {0}외 {1}명
        /// </summary>
        public string Lang_RecipientCount { get; set; }
        /// <summary>
        /// 보낸사람
        /// </summary>
        public string Lang_Sender { get; set; }
        /// <summary>
        /// 전송
        /// </summary>
        public string Lang_Send { get; set; }
        /// <summary>
        /// 보낸시간
        /// </summary>
        public string Lang_SendTime { get; set; }
        /// <summary>
        /// 닫기
        /// </summary>
        public string Lang_Exit { get; set; }
        /// <summary>
        /// 수신자를 지정해주세요
        /// </summary>
        public string Lang_RecipientBlank { get; set; }
        /// <summary>
        /// 제목을 입력해주세요
        /// </summary>
        public string Lang_SubjectBlank { get; set; }
        /// <summary>
        /// 본문을 입력해주세요
        /// </summary>
        public string Lang_ContentBlank { get; set; }
        /// <summary>
        /// 메세지를 전송 중입니다. 
        /// 취소하고 종료 하시겠습니까?
        /// </summary>
        public string Lang_SendClose { get; set; }
        #endregion
        /// <summary>
        /// 휴지통에서 삭제시 복구가 불가 합니다.
        /// 정말로 삭제 하시겠습니까?
        /// </summary>
        public string Lang_CleanDelete { get; set; }
        /// <summary>
        /// 쪽지를 선택 해주세요
        /// </summary>
        public string Lang_SelectMessage { get; set; }
        /// <summary>
        /// 복구
        /// </summary>
        public string Lang_BoxRestoreMenu { get; set; }
        /// <summary>
        /// 복  구
        /// </summary>
        public string Lang_BoxRestore { get; set; }
        /// <summary>
        /// 읽은시간
        /// </summary>
        public string Lang_ReadTime { get; set; }
        #region Message Read/write IM
        /// <summary>
        /// 선택된 대화 상대 대화 하기 메뉴 언어팩
        /// </summary>
        public string Lang_SelectedIMSend { get; set; }
        /// <summary>
        /// 선택된 대화 상대 쪽지 보내기 메뉴 언어팩
        /// </summary>
        public string Lang_SelectedMessageSend { get; set; }
        /// <summary>
        /// 대화 상대 대화 하기 메뉴 언어팩
        /// </summary>
        public string Lang_IMSend { get; set; }
        /// <summary>
        /// 대화 상대 쪽지 보내기 메뉴 언어팩
        /// </summary>
        public string Lang_MessageSend { get; set; }

        public string Lang_MessageType { get; set; }

        public string Lang_MessageType1 { get; set; }

        public string Lang_MessageType2 { get; set; }

        public string Lang_MessageTypeAll { get; set; }

        public string Lang_UnRead { get; set; }
        #endregion
        #endregion

        #region 설정관련
        #region Setting
        public string Lang_Setting { get; set; }
        public string Lang_MailApprovalScanTime { get; set; }
        public string Lang_MessageScanTime { get; set; }

        public string Lang_ContentView { get; set; }
        public string Lang_BaseMessageType { get; set; }
        public string Lang_WorkMessageType { get; set; }
        public string Lang_OK { get; set; }
        public string Lang_PopUp { get; set; }
        public string Lang_Count { get; set; }
        public string Lang_OKMent { get; set; }

        public string Lang_DropFolder { get; set; }

        public string Lang_DownError { get; set; }
        public string Lang_Download { get; set; }
        public string Lang_AllDown { get; set; }

        public string Lang_DownLoadFolder { get; set; }

        public string Lang_Addin { get; set; }
        public string Lang_Dock { get; set; }
        public string Lang_ViewType { get; set; }

        public string Lang_OpenError { get; set; }
        #endregion
        #endregion
        #endregion
    }
}

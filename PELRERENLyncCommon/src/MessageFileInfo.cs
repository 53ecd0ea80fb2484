namespace PELREREN.Lync.Common
{
    /// <summary>
    /// 쪽지 첨부파일
    /// </summary>
    public class MessageFileInfo : IBaseModel
    {
        /// <summary>
        /// 파일 키
        /// </summary>
        public string FileKey { get; set; }
        /// <summary>
        /// 파일 이름
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 파일 크기
        /// </summary>
        public long FileSize { get; set; }
        /// <summary>
        /// 파일이 있는 쪽지 키 ("": 아직 서버에 없는 새 파일)
        /// </summary>
        public string MessageKey { get; set; } = "";
        /// <summary>
        /// 파일 폴더의 사용자 키
        /// </summary>
        public string UserKey { get; set; }
        /// <summary>
        /// 로컬 폴더 (작성) 또는 다운로드 URL (읽기)
        /// </summary>
        public string FilePath { get; set; }

        private bool isDownloadin = false;
        /// <summary>
        /// 다운로드 중 여부
        /// </summary>
        public bool IsDownloadin
        {
            get { return isDownloadin; }
            set { isDownloadin = value; OnPropertyChanged("IsDownloadin"); }
        }

        private int proBar = 0;
        /// <summary>
        /// 진행률
        /// </summary>
        public int ProBar
        {
            get { return proBar; }
            set { proBar = value; OnPropertyChanged("ProBar"); }
        }
    }
}

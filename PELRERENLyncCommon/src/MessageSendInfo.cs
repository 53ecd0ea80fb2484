using System.Collections.Generic;

namespace PELREREN.Lync.Common
{
    /// <summary>
    /// 쪽지 (작성, 읽기)
    /// </summary>
    public class MessageSendInfo : IBaseModel
    {
        /// <summary>
        /// 언어
        /// </summary>
        public string Lang { get; set; }
        /// <summary>
        /// 사용자 키
        /// </summary>
        public string UserKey { get; set; }
        /// <summary>
        /// 쪽지 키
        /// </summary>
        public string MessageKey { get; set; }
        /// <summary>
        /// 쪽지함 키
        /// </summary>
        public string BoxKey { get; set; }
        /// <summary>
        /// 쪽지함 타입
        /// </summary>
        public int BoxType { get; set; }
        /// <summary>
        /// 읽기, 전체회신, 회신, 전달
        /// </summary>
        public ReturnMessageType ReturnType { get; set; }
        /// <summary>
        /// 받는 사람
        /// </summary>
        public List<MessageRecipientInfo> Recipients { get; set; } = new List<MessageRecipientInfo>();
        /// <summary>
        /// 첨부파일
        /// </summary>
        public List<MessageFileInfo> Files { get; set; } = new List<MessageFileInfo>();
        /// <summary>
        /// 제목
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 본문
        /// </summary>
        public string BodyContent { get; set; }
        /// <summary>
        /// 쪽지 타입 (1 일반, 2 업무)
        /// </summary>
        public int MessageType { get; set; }

        private int proBar = 0;
        /// <summary>
        /// 전송 진행률
        /// </summary>
        public int ProBar
        {
            get { return proBar; }
            set { proBar = value; OnPropertyChanged("ProBar"); }
        }
    }
}

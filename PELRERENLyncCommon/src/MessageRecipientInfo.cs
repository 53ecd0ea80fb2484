namespace PELREREN.Lync.Common
{
    /// <summary>
    /// 쪽지 수신자
    /// </summary>
    public class MessageRecipientInfo : IBaseModel
    {
        /// <summary>
        /// 수신자 SIP 주소
        /// </summary>
        public string UserSip { get; set; }
        /// <summary>
        /// 표시 이름
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 언어
        /// </summary>
        public string Lang { get; set; }
        /// <summary>
        /// 읽은 시간
        /// </summary>
        public string ReadDate { get; set; }
    }
}

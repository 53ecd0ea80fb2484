namespace PELREREN.Lync.Common
{
    /// <summary>
    /// 쪽지 목록 아이템
    /// </summary>
    public class MessageLIstItemInfo : IBaseModel
    {
        /// <summary>
        /// 번호
        /// </summary>
        public int Num { get; set; }
        /// <summary>
        /// 쪽지 키
        /// </summary>
        public string MessageKey { get; set; }
        /// <summary>
        /// 보낸 사람 (보낸 쪽지함: 받는 사람)
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 제목
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 보낸 시간
        /// </summary>
        public string SendDate { get; set; }
        /// <summary>
        /// 첨부파일 수
        /// </summary>
        public int FileCount { get; set; }
        /// <summary>
        /// 읽음 (1)
        /// </summary>
        public int IsRead { get; set; }
        /// <summary>
        /// 쪽지함 타입
        /// </summary>
        public int BoxType { get; set; }
        /// <summary>
        /// 쪽지함 키
        /// </summary>
        public string Box { get; set; }
        /// <summary>
        /// 쪽지 타입
        /// </summary>
        public int MessageType { get; set; }
        /// <summary>
        /// 사용자 키
        /// </summary>
        public string UserKey { get; set; }
        /// <summary>
        /// 이동할 쪽지함 키
        /// </summary>
        public string TargetBox { get; set; }
    }
}

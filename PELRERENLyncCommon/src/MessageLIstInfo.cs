namespace PELREREN.Lync.Common
{
    /// <summary>
    /// 쪽지 목록 조회 조건
    /// </summary>
    public class MessageLIstInfo : IBaseModel
    {
        /// <summary>
        /// 사용자 키
        /// </summary>
        public string UserKey { get; set; }
        /// <summary>
        /// 언어
        /// </summary>
        public string Lang { get; set; }
        /// <summary>
        /// 검색어 (제목, 내용, 발신인)
        /// </summary>
        public string Searchtext { get; set; }
        /// <summary>
        /// 쪽지 타입 (0 모두, 1 일반, 2 업무)
        /// </summary>
        public int MessageType { get; set; }
        /// <summary>
        /// 안읽은 쪽지만
        /// </summary>
        public bool UnRead { get; set; }
        /// <summary>
        /// 쪽지함 키
        /// </summary>
        public string BoxKey { get; set; }
        /// <summary>
        /// 쪽지함 타입
        /// </summary>
        public int BoxType { get; set; }
        /// <summary>
        /// 페이지
        /// </summary>
        public int Page { get; set; }
        /// <summary>
        /// 전체 페이지 수
        /// </summary>
        public int MaxPage { get; set; }
    }
}

namespace PELREREN.Lync.Common
{
    /// <summary>
    /// 조직도 검색 모델
    /// </summary>
    public class SearchInfo : IBaseModel
    {
        /// <summary>
        /// 검색어 (2자 이상)
        /// </summary>
        public string SearchText { get; set; }
        /// <summary>
        /// 언어
        /// </summary>
        public string Lang { get; set; }
    }
}

namespace PELREREN.Lync.AddIn.Enum
{
    /// <summary>
    /// 조직도 보기 방식 (Lang_OrgMainViewStyle1~4)
    /// </summary>
    public enum ContentViewType
    {
        /// <summary>
        /// 기본 보기
        /// </summary>
        Basic,
        /// <summary>
        /// 작은 사진 보기
        /// </summary>
        SmallPhoto,
        /// <summary>
        /// 큰 사진 보기
        /// </summary>
        LargePhoto,
        /// <summary>
        /// 가로 보기
        /// </summary>
        Horizontal
    }
}

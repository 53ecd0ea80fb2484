namespace PELREREN.Lync.AddIn.Enum
{
    /// <summary>
    /// 쪽지함 아이콘
    /// </summary>
    public enum MessageBoxIconType
    {
        /// <summary>
        /// 받은 쪽지함
        /// </summary>
        Receive,
        /// <summary>
        /// 보낸 쪽지함
        /// </summary>
        Send,
        /// <summary>
        /// 보관함
        /// </summary>
        Save,
        /// <summary>
        /// 휴지통
        /// </summary>
        Clean,
        /// <summary>
        /// 사용자 쪽지함
        /// </summary>
        Custom
    }
}

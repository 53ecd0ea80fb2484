namespace PELREREN.Lync.Common
{
    /// <summary>
    /// 쪽지 창 종류: 읽기, 전체회신, 회신, 전달
    /// </summary>
    public enum ReturnMessageType
    {
        Read,
        All,
        retrun,
        Forward
    }
}

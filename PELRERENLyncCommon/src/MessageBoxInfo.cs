namespace PELREREN.Lync.Common
{
    /// <summary>
    /// 쪽지함
    /// </summary>
    public class MessageBoxInfo : IBaseModel
    {
        /// <summary>
        /// 쪽지함 키
        /// </summary>
        public string BoxKey { get; set; }
        /// <summary>
        /// 상위 쪽지함 키 ("TOP": 최상위)
        /// </summary>
        public string BoxPKey { get; set; }

        private string name = "";
        /// <summary>
        /// 이름 ("": 저장 전의 새 쪽지함)
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }
        /// <summary>
        /// 쪽지함 타입 (1 받은, 2 보낸, 3 4 보관, 5 휴지통, 6~ 사용자)
        /// </summary>
        public int BoxType { get; set; }
        /// <summary>
        /// 사용자 키
        /// </summary>
        public string UserKey { get; set; }
        /// <summary>
        /// 언어
        /// </summary>
        public string Lang { get; set; }
    }
}

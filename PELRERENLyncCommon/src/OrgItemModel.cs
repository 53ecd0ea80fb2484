namespace PELREREN.Lync.Common
{
    /// <summary>
    /// 조직도 아이템 모델 (부서, 사용자)
    /// </summary>
    public class OrgItemModel : IBaseModel
    {
        /// <summary>
        /// 키
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// SIP 주소
        /// </summary>
        public string Sip { get; set; }
        /// <summary>
        /// 언어
        /// </summary>
        public string Lang { get; set; }
        /// <summary>
        /// 표시 이름
        /// </summary>
        public string Displayname { get; set; }
        /// <summary>
        /// 회사명
        /// </summary>
        public string Compname { get; set; }
        /// <summary>
        /// 회사코드
        /// </summary>
        public string Compcode { get; set; }
        /// <summary>
        /// 부서명
        /// </summary>
        public string Deptname { get; set; }
        /// <summary>
        /// 부서코드 ("TOP": 조직도 최상위)
        /// </summary>
        public string Deptcode { get; set; }
        /// <summary>
        /// 직급
        /// </summary>
        public string Rank { get; set; }
        /// <summary>
        /// 직책
        /// </summary>
        public string Position { get; set; }
        /// <summary>
        /// 사무실 전화
        /// </summary>
        public string Officetel { get; set; }
        /// <summary>
        /// 휴대폰
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 사용자 키
        /// </summary>
        public string UserKey { get; set; }
    }
}

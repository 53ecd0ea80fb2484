using System.Configuration;

namespace PELREREN.Lync.AddIn.Properties
{
    /// <summary>
    /// 사용자 설정
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// 첨부 파일 다운로드 위치
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DownPath
        {
            get { return (string)this["DownPath"]; }
            set { this["DownPath"] = value; }
        }

        /// <summary>
        /// 보기 타입 ("0": 내장 형, "1": 새창 형; 새 시작 시 적용)
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public string MainViewType
        {
            get { return (string)this["MainViewType"]; }
            set { this["MainViewType"] = value; }
        }
    }
}

using System;

namespace PELREREN.Lync.Common
{
    /// <summary>
    /// 오류 로그: 웹 서비스에 기록한다.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// 로그를 받는 웹 서비스 URL
        /// </summary>
        public static string LogUrl { get; set; }

        /// <summary>
        /// 오류를 모델의 SelfSip, Version과 함께 기록한다. 로그는 예외를 던지지 않는다.
        /// </summary>
        /// <param name="ex">오류</param>
        /// <param name="model">보내던 모델</param>
        public static void Write(Exception ex, IBaseModel model)
        {
            try
            {
                IBaseModel log = new IBaseModel();
                log.SelfSip = model == null ? log.SelfSip : model.SelfSip;
                log.Version = model == null ? log.Version : model.Version;
                log.ErrorMent = ex.ToString();
                WebAccess.GetData<IBaseModel>(LogUrl + "SetLog", log);
            }
            catch
            {
            }
        }
    }
}

/*
 * Base class for models that raises PropertyChanged for a named property and holds three string
 * settings with defaults; their setters never raise the event themselves.
 */
using System;

namespace PELREREN.Lync.Common
{
    /// <summary>
    /// 모델 인터페이스
    /// </summary>
    public class IBaseModel : System.ComponentModel.INotifyPropertyChanged
    {
        //INotifyPropertyChanged 
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        //프로퍼티 변경시->이걸 호출한다.
        protected void OnPropertyChanged(string name)
        {
            // With no subscribers the event field is null, so this check avoids a
            // NullReferenceException when nothing listens.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        //local key
        private string selfSip = "NoKey";

        /// <summary>
        /// 로컬키
        /// </summary>
        public string SelfSip
        {
            get { return selfSip; }
            // Accepts any value, including null, and does not call OnPropertyChanged.
            set { selfSip = value; }
        }

        private string version = "1.0.0.0";
        /// <summary>
        /// 버전
        /// </summary>
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Starts as "?" until a setter replaces it.
        /// </summary>
        private string errorMent = "?";
        /// <summary>
        /// 에러메세지
        /// </summary>
        public string ErrorMent
        {
            get { return errorMent; }
            set { errorMent = value; }
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace PELREREN.Lync.AddIn.Controls
{
    /// <summary>
    /// 검색 입력창: 비어 있으면 검색 안내 문구(Lang_SerachDefaultText)를 보여준다 (Themes/Generic.xaml).
    /// </summary>
    public sealed class SearchTextBox : TextBox
    {
        static SearchTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchTextBox), new FrameworkPropertyMetadata(typeof(SearchTextBox)));
        }
    }
}

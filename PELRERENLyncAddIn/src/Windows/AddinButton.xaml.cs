using System.Windows;
using System.Windows.Media;
using PELREREN.Lync.AddIn.Class;

namespace PELREREN.Lync.AddIn.Windows
{
    /// <summary>
    /// Lync 안의 애드인 탭 버튼
    /// </summary>
    public partial class AddinButton : Window
    {
        public AddinButton()
        {
            InitializeComponent();
            DataContext = App.ViewModel;
        }

        /// <summary>
        /// Skype for Business의 탭 모양에 맞춘다.
        /// </summary>
        public void SetIsSkype(bool isSkype)
        {
            TabButton.Background = isSkype ? Brushes.White : new SolidColorBrush(Color.FromRgb(0xF0, 0xF0, 0xF0));
        }

        private void TabButton_Click(object sender, RoutedEventArgs e)
        {
            NativeAPI.ButtonClickCallback(1);
        }
    }
}

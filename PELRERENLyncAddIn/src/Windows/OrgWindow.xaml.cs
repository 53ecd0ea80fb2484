/*
 * Keeps one window instance alive. Closing only hides it, so the same window can be shown again
 * later.
 */
using System.Windows;
using System.Windows.Controls;
using PELREREN.Lync.AddIn.Controls;
using PELREREN.Lync.Common;
using PELREREN.Lync.AddIn.Class;
using PELREREN.Lync.AddIn.ViewModels;

namespace PELREREN.Lync.AddIn.Windows
{
    public partial class OrgWindow : Window
    {
        public OrgWindow()
        {
            InitializeComponent();
            this.Closing += new System.ComponentModel.CancelEventHandler(OrgWindow_Closing);
        }

        private void OrgWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps the window from being disposed.
            e.Cancel = true;
            this.Hide();
        }
    }


}

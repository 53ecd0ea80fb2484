/*
 * Starts the add-in as the only running copy of itself and ties its lifetime to the Lync client
 * process. It then builds the shared AddinViewModel and sets up the main window in one of two
 * modes: embedded (MainViewType "0", via AddinActive) or docked (DockActive). Client sign-in
 * changes reach LyncStateChanged, which flips AddinSetting.Setting.IsRun and starts a background
 * thread running ViewOrg or HideOrg. Those threads change the UI only through the dispatcher. Each
 * new conversation gets a handler that starts its instant-message connection when participants are
 * added.
 */
using PELREREN.Lync.AddIn.Class;
using PELREREN.Lync.AddIn.ViewModels;
using PELREREN.Lync.AddIn.Windows;
using PELREREN.Lync.Common;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using System;
using System.Configuration;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Diagnostics;

namespace PELREREN.Lync.AddIn
{
    /// <summary>
    /// App.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The one worker running ViewOrg or HideOrg. ViewOrHideOrg aborts the earlier worker
        /// before replacing it, so a show or hide still in progress is cut short when the next one
        /// starts.
        /// </summary>
        Thread viewOrgThread;

        /// <summary>
        /// OnStartup
        /// </summary>
        /// <param name="e"><see cref="StartupEventArgs"/></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Processes with the same name as this one are earlier copies of the add-in. With only
            // this copy running the count is 1 and the loop is skipped.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                Process[] processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                for (int i = 0; i < processes.Length; i++)
                {
                    // 이전에 실행된 것만 종료: 지금 실행한 것이 남는다
                    if (processes[i].Id == Process.GetCurrentProcess().Id) { continue; }
                    // Kill ends the earlier copy, and Close then releases this Process object's
                    // handle to it.
                    processes[i].Kill();
                    processes[i].Close();
                }
            }

            // LyncProcess is read after RunLync, so the Exited handler is attached to whatever
            // process RunLync left there.
            NativeAPI.RunLync();
            NativeAPI.LyncProcess.Exited += new EventHandler(LyncProcess_Exited);
            // Log posts go to CommonServiceURL joined with the API suffix, the same address
            // WebServiceURL returns everywhere else.
            Log.LogUrl = AddinSetting.Setting.WebServiceURL;
            // An empty saved path falls back to the Downloads folder under the user profile. The
            // result is copied into AddinSetting so download code reads a single place.
            if (AddIn.Properties.Settings.Default.DownPath == "")
                AddIn.Properties.Settings.Default.DownPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            AddinSetting.Setting.DownLoadFolder = AddIn.Properties.Settings.Default.DownPath;

            // The view model must exist before the window setup and the handlers below, because
            // all of them read it.
            ViewModel = new AddinViewModel();
            NativeAPI.SetDragDrop();
            // "0" embeds the window into the client; any other value docks it.
            if (ViewModel.MainViewType == "0")
                AddinActive();
            else
                DockActive();

            // The state handler is attached after the window exists, so a sign-in that starts
            // ViewOrg finds Current.MainWindow as an AddinMain.
            ViewModel.LyncStateEvent = new Action<ClientState>(LyncStateChanged);

            ViewModel.Lync.ConversationManager.ConversationAdded += new EventHandler<ConversationManagerEventArgs>(ConversationManager_ConversationAdded);

            base.OnStartup(e);
        }

        private void LyncProcess_Exited(object sender, EventArgs e)
        {
            // Exit code 0 ends the add-in together with the client, whichever thread raises the
            // event.
            Environment.Exit(0);
        }

        /// <summary>
        /// DockActive
        /// </summary>
        public void DockActive()
        {
            Current.MainWindow = new AddinMain();
            // EnsureHandle creates the window's native handle without showing it, so DockLync
            // receives a real handle.
            NativeAPI.DockLync(new WindowInteropHelper(Current.MainWindow).EnsureHandle());
        }

        private void AddinActive()
        {
            try
            {
                Current.MainWindow = new AddinMain();
                AddinButton addinButton = new AddinButton();

                // Both handles are created before the windows are shown. AddinLync is then retried
                // every 500 ms until it returns true, and startup waits on this loop.
                IntPtr mainHandle = new WindowInteropHelper(Current.MainWindow).EnsureHandle();
                IntPtr buttonHandle = new WindowInteropHelper(addinButton).EnsureHandle();
                while (!NativeAPI.AddinLync(mainHandle, buttonHandle))
                {
                    Thread.Sleep(500);
                }
                addinButton.SetIsSkype(NativeAPI.Setting.IsSkype);
                // The button callback is registered only in embedded mode; the docked path never
                // sets it.
                NativeAPI.ButtonClickCallback = new Action<int>(ButtonClickCallback);
            }
            catch (System.Exception ex)
            {
                // Any failure while embedding is logged and ends the process.
                Log.Write(ex, AddinSetting.LogModel);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// ButtonClickCallback
        /// </summary>
        /// <param name="index"><see cref="Int32"/></param>
        public void ButtonClickCallback(int index)
        {
            // Invoke runs synchronously on the UI thread, so a caller on ViewOrg's worker waits
            // for the change. Index 0 hides and deselects, 1 shows and selects, and any other
            // index does nothing.
            App.Current.Dispatcher.Invoke(
                  new Action(() =>
                  {
                      switch (index)
                      {
                          case 0:
                              ViewModel.AddinButtonSelected = false;
                              ViewModel.AddinMainVisibility = Visibility.Hidden;
                              break;
                          case 1:
                              ViewModel.AddinButtonSelected = true;
                              ViewModel.AddinMainVisibility = Visibility.Visible;
                              break;
                      }
                  }));
        }

        private void ConversationManager_ConversationAdded(object sender, ConversationManagerEventArgs e)
        {
            // Each added conversation gets its own ParticipantAdded subscription.
            e.Conversation.ParticipantAdded += new EventHandler<ParticipantCollectionChangedEventArgs>(Conversation_ParticipantAdded);
        }

        /// <summary>
        /// For every participant added, connecting the instant-message modality is begun with no
        /// callback or state, so its outcome is not observed here.
        /// </summary>
        private void Conversation_ParticipantAdded(object sender, ParticipantCollectionChangedEventArgs e)
        {
            ((Conversation)sender).Modalities[ModalityTypes.InstantMessage].BeginConnect(null, null);
        }

        /// <summary>
        /// LyncStateChanged
        /// </summary>
        /// <param name="e"><see cref="ClientState"/></param>
        public void LyncStateChanged(ClientState e)
        {
            // Only a change of IsRun starts a worker, so a repeated SignedIn does not restart it.
            // SigningOut and SignedOut share a case: the first one hides, and the second finds
            // IsRun already false. Other states are ignored.
            switch (e)
            {
                case ClientState.SignedIn:
                    if (!AddinSetting.Setting.IsRun)
                    {
                        AddinSetting.Setting.IsRun = true;
                        ViewOrHideOrg();
                    }
                    break;
                case ClientState.SignedOut:
                case ClientState.SigningOut:
                    if (AddinSetting.Setting.IsRun)
                    {
                        AddinSetting.Setting.IsRun = false;
                        ViewOrHideOrg();
                    }
                    break;
            }
        }

        private void ViewOrHideOrg()
        {
            if (viewOrgThread != null)
                viewOrgThread.Abort();

            // The worker is chosen from IsRun as it stands now, so callers must set IsRun before
            // calling.
            if (AddinSetting.Setting.IsRun)
            {
                this.viewOrgThread = new Thread(ViewOrg);
                // A background thread does not keep the process alive after the UI ends.
                viewOrgThread.IsBackground = true;
            }
            else
            {
                this.viewOrgThread = new Thread(HideOrg);
                viewOrgThread.IsBackground = true;
            }
            viewOrgThread.Start();

        }

        private void ViewOrg()
        {
            try
            {
                if (ViewModel.MainViewType == "0")
                {
                    // In embedded mode, LyncAutomationEventAdd is retried every 500 ms until it
                    // returns true. Only then are the window shown through ButtonClickCallback(1)
                    // and the view refreshed.
                    while (!NativeAPI.LyncAutomationEventAdd())
                    {
                        Thread.Sleep(500);
                    }

                    ButtonClickCallback(1);
                    NativeAPI.ViewReflush(true, true);
                }
                else
                    NativeAPI.ViewReflush(true, false);
                // Errors from the AddinMain cast or AddinSetData are swallowed inside the lambda.
                // The outer catch passes over ThreadAbortException, since ViewOrHideOrg aborts
                // this thread, and logs anything else.
                App.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    try
                    {
                        ViewModel.AddinMainVisibility = Visibility.Visible;
                        ViewModel.AddinButtonVisibility = Visibility.Visible;
                        (Current.MainWindow as AddinMain).AddinSetData();
                    }
                    catch
                    { }
                }));
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                Log.Write(ex, AddinSetting.LogModel);
            }
        }

        private void HideOrg()
        {
            // The second argument of ViewReflush follows the mode: true when embedded, false when
            // docked, the same as in ViewOrg.
            if (ViewModel.MainViewType == "0")
                NativeAPI.ViewReflush(false, true);
            else
                NativeAPI.ViewReflush(false, false);
            App.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    try
                    {
                        ViewModel.AddinMainVisibility = Visibility.Hidden;
                        ViewModel.AddinButtonVisibility = Visibility.Hidden;
                        (Current.MainWindow as AddinMain).AddinDelData();
                    }
                    catch
                    { }
                }));
        }

        /// <summary>
        /// ViewModel
        /// </summary>
        public static AddinViewModel ViewModel { get; set; }
    }
}

/*
 * Runs the application as a single instance that lives in the notification area, with two settings
 * windows that hide rather than close. OnStartup takes a named system-wide mutex, builds the main
 * settings window and the service credentials window (each with its own view model), and adds a
 * tray icon whose double-click and menu items bring them back. The main window always turns its
 * close into a hide, and the credentials window does so while _isExit is false. Asking for a
 * hidden window rebuilds it with a new view model.
 */
using System;
using System.ComponentModel;
using System.Windows;
using RenteZo;

namespace GalreVio
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Tray icon created in OnStartup; CreateContextMenu attaches its menu, so it must run
        /// after the icon exists.
        /// </summary>
        private System.Windows.Forms.NotifyIcon _notifyIcon;
        private bool _isExit;
        /// <summary>
        /// Held for the life of the process; a second instance fails the zero-timeout wait on the
        /// same name and shuts down.
        /// </summary>
        private System.Threading.Mutex _mutex;
        /// <summary>
        /// Current service credentials window, replaced by InitializeServiceCredentialWindow
        /// whenever it is reopened from a hidden state.
        /// </summary>
        private ConfigServiceCredentials m_configServiceCreds;
        protected override void OnStartup(StartupEventArgs e)
        {
            string applicationIdentifierForMutex = "63FD908C-AF55-4BB7-9148-7590CE5F6084";
            try
            {
                // The Global\ prefix puts the mutex in the global kernel namespace, so instances
                // in other user sessions see it too; initiallyOwned is false, so only WaitOne
                // grants ownership.
                _mutex = new System.Threading.Mutex(false, @"Global\" + applicationIdentifierForMutex);
                // WaitOne(0) returns at once; false means another process already holds the mutex.
                if (!_mutex.WaitOne(0, false))
                {
                    MessageBox.Show("Another instance of this application is already running.", "SysazoAuditor");
                    Shutdown();
                    return;

                }
                base.OnStartup(e);
                // Only the main window is shown here; the credentials window is built but stays
                // hidden until the tray menu asks for it.
                InitializeMainWindow();
                InitializeServiceCredentialWindow();

                _notifyIcon = new System.Windows.Forms.NotifyIcon();
                _notifyIcon.DoubleClick +=
                    (s, args) => ShowMainWindow();
                _notifyIcon.Icon = GalreVio.Properties.Resources.MainIcon;
                _notifyIcon.BalloonTipText = "SysazoAuditor – Sensitive Data SQL Server Settings";
                _notifyIcon.BalloonTipTitle = "SysazoAuditor – Sensitive Data SQL Server Settings";
                _notifyIcon.Text = "SysazoAuditor – Sensitive Data SQL Server Settings";
                _notifyIcon.Visible = true;
                // Timeout in milliseconds.
                _notifyIcon.ShowBalloonTip(3000);
                CreateContextMenu();
                ShowMainWindow();
            }
            catch (Exception ex)
            {
                // Any failure during startup, from the mutex or from building the windows, shows
                // its message and ends the application.
                MessageBox.Show(ex.Message, "SysazoAuditor");
                Shutdown();
            }
        }

        private void InitializeMainWindow()
        {
            var appVM = new ViewModel();
            MainWindow = new MainWindow(appVM);
            // Called after the MainWindow constructor has subscribed to the view model's events,
            // so anything this call raises reaches the window.
            appVM.LoadDbPasswordToViewMethod();
            MainWindow.Show();
            // The handler cancels every close and hides instead, so the window's close button
            // never ends the process.
            MainWindow.Closing += MainWindow_Closing;
        }

        private void InitializeServiceCredentialWindow()
        {
            ServiceCredentialViewModel viewModel = new ServiceCredentialViewModel();
            this.m_configServiceCreds = new ConfigServiceCredentials(viewModel);
            // Called after the ConfigServiceCredentials constructor has subscribed to the view
            // model's events, so the password event can reach the window.
            viewModel.LoadServicePasswordToViewMethod();
            this.m_configServiceCreds.Closing += new CancelEventHandler(ServiceCredsWindow_Closing);
        }

        void CreateContextMenu()
        {
            _notifyIcon.ContextMenuStrip =
              new System.Windows.Forms.ContextMenuStrip();
            _notifyIcon.ContextMenuStrip.Items.Add("Configure Settings").Click += (s, e) => ShowMainWindow();
            _notifyIcon.ContextMenuStrip.Items.Add("Configure Service Credentials").Click += (s, e) => ShowServiceCredsWindow();
        }

        private void ShowServiceCredsWindow()
        {
            // A hidden window reports IsVisible false, so after the user closes it the else branch
            // runs and a new window and view model are built.
            if (this.m_configServiceCreds.IsVisible)
            {
                if (this.m_configServiceCreds.WindowState == WindowState.Minimized)
                {
                    this.m_configServiceCreds.WindowState = WindowState.Normal;
                }
                this.m_configServiceCreds.Activate();
            }
            else
            {
                this.InitializeServiceCredentialWindow();
                this.m_configServiceCreds.Show();
            }
        }

        private void ServiceCredsWindow_Closing(object sender, CancelEventArgs e)
        {
            // While _isExit is false the close is cancelled and turned into a hide.
            if (!_isExit)
            {
                e.Cancel = true;
                this.m_configServiceCreds.Hide();
            }
        }

        private void ShowMainWindow()
        {
            if (MainWindow.IsVisible)
            {
                if (MainWindow.WindowState == WindowState.Minimized)
                {
                    MainWindow.WindowState = WindowState.Normal;
                }
                // Focus and Activate together bring an already visible window to the foreground.
                MainWindow.Focus();
                MainWindow.Activate();
            }
            else
            {
                this.InitializeMainWindow();
            }
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            MainWindow.Hide();
        }
    }
}

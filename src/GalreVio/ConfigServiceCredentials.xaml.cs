/*
 * Hosts the service credentials form and carries out UI requests raised by its view model: showing
 * messages, filling the password box from a SecureString and showing a modal wait dialog. One
 * WaitDlg is kept per window. ShowWaitDialogFromViewModel blocks on it, and a message raised with
 * RequireDispatchInvoke closes it by force on the UI thread and swaps in a new instance for the
 * next wait.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using RenteZo;
using LicenseActivationWpf;

namespace GalreVio
{
    /// <summary>
    /// Interaction logic for ConfigServiceCredentials.xaml
    /// </summary>
    public partial class ConfigServiceCredentials : Window
    {
        public ConfigServiceCredentials(ServiceCredentialViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
            viewModel.ShowMessageBox +=
                new ServiceCredentialViewModel.ShowMessageBoxEventHandler(ShowMessageBoxFromViewModel);

            viewModel.LoadDbPasswordToView +=
                new ServiceCredentialViewModel.LoadDbPasswordToViewEventHandler(LoadPasswordFromViewModel);

            viewModel.ShowWaitDialog +=
                new ServiceCredentialViewModel.ShowWaitDialogEventHandler(ShowWaitDialogFromViewModel);

            // Created up front so ShowWaitDialogFromViewModel always has an instance; a closed WPF
            // window cannot be shown again, so it is replaced after each forced close.
            m_WaitDlg = new WaitDlg();
        }

        private void ShowWaitDialogFromViewModel()
        {
            m_WaitDlg.Owner = this;
            // ShowDialog blocks until the dialog is closed through Close(true), because WaitDlg
            // cancels every other close.
            m_WaitDlg.ShowDialog();
        }

        private void LoadPasswordFromViewModel(LoadDbPasswordToViewEventArgs e)
        {
            if (e.Password != null)
            {
                // Copies the SecureString into unmanaged Unicode memory; the finally block zeroes
                // and frees it even if the assignment throws. A null password leaves the box
                // unchanged.
                IntPtr passwordPtr = Marshal.SecureStringToGlobalAllocUnicode(e.Password);
                try
                {
                    tbSqlPassword.Password = Marshal.PtrToStringUni(passwordPtr);
                }
                finally
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(passwordPtr);
                }
            }
        }

        private MessageBoxResult ShowMessageBoxFromViewModel(MessageBoxShowEventArgs e)
        {
            if (e.RequireDispatchInvoke)
            {
                MessageBoxResult msgBoxResult = MessageBoxResult.None;
                // Dispatcher.Invoke runs synchronously on the UI thread, so msgBoxResult is set
                // before it is returned below.
                this.Dispatcher.Invoke(() =>
                {
                    m_WaitDlg.Close(true);
                    m_WaitDlg = new WaitDlg();
                    msgBoxResult = MsgBox.Show(this, "SysazoAuditor Data Discovery and Classification", e.MessageText, e.MessageBoxButtons);
                    // Only this exact text hides the window, once the user has dismissed the
                    // message.
                    if (e.MessageText == "Service credentials set successfully")
                    {
                        this.Hide();
                    }
                });
                return msgBoxResult;
            }
            return MsgBox.Show(this, "SysazoAuditor Data Discovery and Classification", e.MessageText, e.MessageBoxButtons);
        }

        private WaitDlg m_WaitDlg { get; set; }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

    }
}

/*
 * Backs the service credentials window of the SysazoAuditor service. The constructor reads the
 * service's current logon account from the registry to preset the radio choice and the user name.
 * The save command checks the input, then runs the LSA and WMI work on a worker task while the
 * view shows a wait dialog. That task grants the account the service logon right, changes the
 * service's logon account through Win32_Service.Change and stores the password as LSA private data
 * under a fixed key. LoadServicePasswordToViewMethod later reads that key back to fill the view's
 * password box. The view model reaches the view only through its three events, which are raised
 * without a null check, so each needs a handler before the commands run.
 */
using System;
using System.ComponentModel;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace RenteZo
{
    /// <summary>
    /// View model of the service credentials window: reads the logon account of the SysazoAuditor
    /// service and sets it, with the "Log on as a service" right and the password kept by LSA.
    /// </summary>
    public class ServiceCredentialViewModel : BaseViewModel
    {
        #region:: member declaration ::

        /// <summary>
        /// Used both for the service's registry key path and for the Win32_Service WMI lookup.
        /// LocalSystemAccount is the account name written for the built-in account, and also the
        /// value compared, case-insensitively, against the registry's ObjectName.
        /// </summary>
        private const string ServiceName = "SysazoAuditor";
        private const string LocalSystemAccount = "LocalSystem";
        /// <summary>
        /// Key of the LSA private data entry that holds the service password; StorePassword writes
        /// it and RetrievePassword reads it, so both depend on this same name.
        /// </summary>
        private const string PasswordKeyName = "L$SysazoAuditorServicePassword";

        /// <summary>
        /// Access rights for LsaOpenPolicy: the save path asks for lookup, create-account and
        /// create-secret rights, while reading the password back asks only for
        /// get-private-information.
        /// </summary>
        private const int POLICY_GET_PRIVATE_INFORMATION = 0x00000004;
        private const int POLICY_CREATE_ACCOUNT = 0x00000010;
        private const int POLICY_CREATE_SECRET = 0x00000020;
        private const int POLICY_LOOKUP_NAMES = 0x00000800;
        /// <summary>
        /// LSA functions return an NTSTATUS where zero means success; CheckStatus turns any other
        /// value into a Win32Exception.
        /// </summary>
        private const uint STATUS_SUCCESS = 0;

        private bool _thisAccountChecked;
        private bool _localSystemChecked;
        private string _userName;

        #endregion:: member declaration end ::

        #region:: constructor ::

        public ServiceCredentialViewModel()
        {
            // ObjectName under the service's key holds its logon account. Registry.GetValue yields
            // null when the key or value is absent, for example when the service isn't installed,
            // and that case is treated as LocalSystem.
            string account = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + ServiceName, "ObjectName", null) as string;
            // Example: a stored value of localsystem still selects the LocalSystem option because
            // of the ignore-case compare, while .\svcuser selects This account and puts that name
            // into UserName.
            LocalSystemChecked = account == null || account.Equals(LocalSystemAccount, StringComparison.OrdinalIgnoreCase);
            ThisAccountChecked = !LocalSystemChecked;
            UserName = ThisAccountChecked ? account : string.Empty;

            // DelegateCommand always reports itself executable, so all input checks happen inside
            // SaveServiceCredentialsExecuted.
            SaveServiceCredentials = new DelegateCommand(SaveServiceCredentialsExecuted);
            CloseWindow = new DelegateCommand(CloseWindowExecuted);
        }

        #endregion:: constructor end ::

        #region:: events ::

        /// <summary>
        /// These delegates let the view show a message box, put a password into its PasswordBox and
        /// open a wait dialog without the view model holding a reference to the view.
        /// </summary>
        public delegate MessageBoxResult ShowMessageBoxEventHandler(MessageBoxShowEventArgs e);

        public delegate void LoadDbPasswordToViewEventHandler(LoadDbPasswordToViewEventArgs e);

        public delegate void ShowWaitDialogEventHandler();

        public event ShowMessageBoxEventHandler ShowMessageBox;

        public event LoadDbPasswordToViewEventHandler LoadDbPasswordToView;

        public event ShowWaitDialogEventHandler ShowWaitDialog;

        /// <summary>
        /// Fills the view's password box with the password last stored in LSA, passed on as a
        /// SecureString built through NetworkCredential. When nothing can be read, or the stored
        /// value is empty, no event is raised and the box is left as it is.
        /// </summary>
        public void LoadServicePasswordToViewMethod()
        {
            string password = RetrievePassword();
            if (!string.IsNullOrEmpty(password))
            {
                LoadDbPasswordToView(new LoadDbPasswordToViewEventArgs(new NetworkCredential(string.Empty, password).SecurePassword, false));
            }
        }

        #endregion:: events end ::

        #region:: property definition ::

        public bool ThisAccountChecked
        {
            get { return _thisAccountChecked; }
            set
            {
                _thisAccountChecked = value;
                NotifyPropertyChanged("ThisAccountChecked");
            }
        }

        public bool LocalSystemChecked
        {
            get { return _localSystemChecked; }
            set
            {
                _localSystemChecked = value;
                NotifyPropertyChanged("LocalSystemChecked");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                NotifyPropertyChanged("UserName");
            }
        }

        #endregion:: property definition end ::

        #region:: commands ::

        public ICommand SaveServiceCredentials { get; private set; }

        public void SaveServiceCredentialsExecuted(object parameter)
        {
            // The parameter must be a Tuple whose first item is the PasswordBox.
            // PasswordBox.Password is not a dependency property, so it can't be bound and is read
            // from the control here; any other parameter type throws InvalidCastException.
            Tuple<object, object> tuple = (Tuple<object, object>)parameter;
            string password = ThisAccountChecked ? ((PasswordBox)tuple.Item1).Password : string.Empty;
            // With LocalSystem chosen, the password is empty and the account is the fixed
            // LocalSystem name, so only the This account path needs user input. UserName is
            // trimmed, so a name made only of spaces becomes empty and fails the check below.
            string account = ThisAccountChecked ? UserName.Trim() : LocalSystemAccount;

            string errorMessage = null;
            if (string.IsNullOrEmpty(account))
            {
                errorMessage = "Please provide a valid user name for the service account";
            }
            else if (ThisAccountChecked && string.IsNullOrEmpty(password))
            {
                errorMessage = "Please provide password for the service account";
            }
            // On a failed check the message box is raised synchronously on the calling thread and
            // nothing is started.
            if (errorMessage != null)
            {
                ShowMessageBox(new MessageBoxShowEventArgs()
                {
                    MessageBoxButtons = MessageBoxButton.OK,
                    MessageText = errorMessage
                });
                return;
            }

            // The LSA and WMI calls run on a background task and the wait dialog is raised right
            // after the task is started. The task's final message is raised off the UI thread,
            // which is why it sets RequireDispatchInvoke.
            Task.Factory.StartNew(() => SetServiceCredentials(account, password));
            ShowWaitDialog();
        }

        public ICommand CloseWindow { get; private set; }

        /// <summary>
        /// The command parameter must be the Window to close.
        /// </summary>
        public void CloseWindowExecuted(object parameter)
        {
            ((Window)parameter).Close();
        }

        #endregion:: commands end ::

        #region:: service account ::

        /// <summary>
        /// Runs off the UI thread: grants the account the right to log on as a service, sets it as the
        /// service's logon account and keeps its password; the result is shown through ShowMessageBox.
        /// </summary>
        private void SetServiceCredentials(string account, string password)
        {
            // Any exception in the steps below replaces this text with the exception's message, so
            // one message box is raised whether the save worked or not.
            string message = "Service credentials set successfully";
            try
            {
                // One policy handle serves all three steps and is closed in the finally block even
                // when a step throws. If OpenPolicy itself throws, there is no handle to close.
                IntPtr policy = OpenPolicy(POLICY_LOOKUP_NAMES | POLICY_CREATE_ACCOUNT | POLICY_CREATE_SECRET);
                try
                {
                    // Only a named account is granted SeServiceLogonRight; the service control
                    // manager requires that right for such an account to start a service.
                    if (account != LocalSystemAccount)
                    {
                        AddServiceLogonRight(policy, account);
                    }
                    // Change takes its arguments in the order shown below, and null leaves a
                    // setting unchanged. As a result, only the logon account and the password are
                    // altered.
                    using (ManagementObject service = new ManagementObject("Win32_Service.Name='" + ServiceName + "'"))
                    {
                        // Change(DisplayName, PathName, ServiceType, ErrorControl, StartMode, DesktopInteract, StartName, StartPassword)
                        uint result = (uint)service.InvokeMethod("Change", new object[] { null, null, null, null, null, null, account, password });
                        // Change reports failure through a nonzero return value rather than an
                        // exception. It is turned into an exception here so that the catch block
                        // shows it to the user.
                        if (result != 0)
                        {
                            throw new InvalidOperationException("Win32_Service.Change failed with return value " + result + ".");
                        }
                    }
                    // The password is stored only after the service change has succeeded. For
                    // LocalSystem an empty password is stored, so what is read back is empty or
                    // null, and LoadServicePasswordToViewMethod then raises nothing.
                    StorePassword(policy, password);
                }
                finally
                {
                    LsaClose(policy);
                }
            }
            catch (Exception exception)
            {
                message = exception.Message;
            }
            ShowMessageBox(new MessageBoxShowEventArgs()
            {
                MessageBoxButtons = MessageBoxButton.OK,
                MessageText = message,
                RequireDispatchInvoke = true
            });
        }

        private static IntPtr OpenPolicy(int desiredAccess)
        {
            // A zeroed LSA_OBJECT_ATTRIBUTES and a zero system name open the policy of the local
            // computer. A nonzero status throws through CheckStatus, so a handle is returned only
            // on success.
            LSA_OBJECT_ATTRIBUTES objectAttributes = new LSA_OBJECT_ATTRIBUTES();
            IntPtr policy;
            CheckStatus(LsaOpenPolicy(IntPtr.Zero, ref objectAttributes, desiredAccess, out policy));
            return policy;
        }

        private static void AddServiceLogonRight(IntPtr policy, string account)
        {
            SecurityIdentifier sid = (SecurityIdentifier)new NTAccount(account).Translate(typeof(SecurityIdentifier));
            byte[] sidBytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sidBytes, 0);
            // The right's name is copied into unmanaged memory, which the finally block frees even
            // when LsaAddAccountRights fails.
            LSA_UNICODE_STRING[] userRights = { new LSA_UNICODE_STRING("SeServiceLogonRight") };
            try
            {
                CheckStatus(LsaAddAccountRights(policy, sidBytes, userRights, userRights.Length));
            }
            finally
            {
                Marshal.FreeHGlobal(userRights[0].Buffer);
            }
        }

        private static void StorePassword(IntPtr policy, string password)
        {
            LSA_UNICODE_STRING keyName = new LSA_UNICODE_STRING(PasswordKeyName);
            LSA_UNICODE_STRING privateData = new LSA_UNICODE_STRING(password);
            try
            {
                CheckStatus(LsaStorePrivateData(policy, ref keyName, ref privateData));
            }
            finally
            {
                Marshal.FreeHGlobal(keyName.Buffer);
                // The password's unmanaged copy is cleared by ZeroFreeGlobalAllocUnicode before it
                // is freed, while the key name needs only FreeHGlobal.
                Marshal.ZeroFreeGlobalAllocUnicode(privateData.Buffer);
            }
        }

        /// <returns>the password kept at the last save, or null where none can be read</returns>
        private static string RetrievePassword()
        {
            // Unlike the save path, this method returns null instead of throwing when an LSA call
            // fails, so a missing entry or missing rights just leave the view's password box
            // empty.
            LSA_OBJECT_ATTRIBUTES objectAttributes = new LSA_OBJECT_ATTRIBUTES();
            IntPtr policy;
            if (LsaOpenPolicy(IntPtr.Zero, ref objectAttributes, POLICY_GET_PRIVATE_INFORMATION, out policy) != STATUS_SUCCESS)
            {
                return null;
            }
            LSA_UNICODE_STRING keyName = new LSA_UNICODE_STRING(PasswordKeyName);
            try
            {
                IntPtr privateData;
                if (LsaRetrievePrivateData(policy, ref keyName, out privateData) != STATUS_SUCCESS)
                {
                    return null;
                }
                // LsaRetrievePrivateData allocates the LSA_UNICODE_STRING itself. Its Length is in
                // bytes and is halved to get the character count: for example, 16 bytes give an
                // 8-character password. The LSA buffer is released once the string has been
                // copied.
                LSA_UNICODE_STRING data = (LSA_UNICODE_STRING)Marshal.PtrToStructure(privateData, typeof(LSA_UNICODE_STRING));
                string password = Marshal.PtrToStringUni(data.Buffer, data.Length / 2);
                LsaFreeMemory(privateData);
                return password;
            }
            finally
            {
                Marshal.FreeHGlobal(keyName.Buffer);
                // Reached on every path after the policy was opened, including the early null
                // return, so the handle is always closed.
                LsaClose(policy);
            }
        }

        /// <summary>
        /// Converts a nonzero NTSTATUS to its Win32 error code, so the Win32Exception carries a
        /// readable message for SetServiceCredentials to show.
        /// </summary>
        private static void CheckStatus(uint status)
        {
            if (status != STATUS_SUCCESS)
            {
                throw new Win32Exception(LsaNtStatusToWinError(status));
            }
        }

        #endregion:: service account end ::

        #region:: advapi32 ::

        /// <summary>
        /// Each LSA import returns an NTSTATUS as uint, except LsaNtStatusToWinError, which returns
        /// a Win32 error code.
        /// </summary>
        [DllImport("advapi32.dll")]
        private static extern uint LsaOpenPolicy(IntPtr systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, int desiredAccess, out IntPtr policyHandle);

        [DllImport("advapi32.dll")]
        private static extern uint LsaAddAccountRights(IntPtr policyHandle, byte[] accountSid, LSA_UNICODE_STRING[] userRights, int countOfRights);

        [DllImport("advapi32.dll")]
        private static extern uint LsaStorePrivateData(IntPtr policyHandle, ref LSA_UNICODE_STRING keyName, ref LSA_UNICODE_STRING privateData);

        [DllImport("advapi32.dll")]
        private static extern uint LsaRetrievePrivateData(IntPtr policyHandle, ref LSA_UNICODE_STRING keyName, out IntPtr privateData);

        [DllImport("advapi32.dll")]
        private static extern uint LsaFreeMemory(IntPtr buffer);

        [DllImport("advapi32.dll")]
        private static extern uint LsaClose(IntPtr objectHandle);

        [DllImport("advapi32.dll")]
        private static extern int LsaNtStatusToWinError(uint status);

        #endregion:: advapi32 end ::
    }
}

/*
 * Hosts the main settings form for two database connections, a central one and a destination one,
 * and carries out requests from its view model. Password events are routed by ForCentralDatabase
 * to one of two password boxes. Opening either database drop-down asks the view model for names,
 * passing the password box of that connection.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenteZo;
using LicenseActivationWpf;

namespace GalreVio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow(ViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
            viewModel.ShowMessagBox += new ViewModel.MessageBoxShowEventHandler(ShowMessageBoxFromViewModel);
            viewModel.LoadDbPasswordToView +=
                new ViewModel.LoadDbPasswordToViewHandler(MainWindow_LoadDbPasswordToView);
            // Outside edit mode the window is narrowed to 700 device-independent units.
            if (!viewModel.EditMode)
            {
                this.Width = 700;
            }
        }

        private void MainWindow_LoadDbPasswordToView(LoadDbPasswordToViewEventArgs e)
        {
            // True fills tbSqlPassword and false fills TbDestSqlPassword; a null password leaves
            // either box as it is.
            if (e.ForCentralDatabase)
            {
                if (e.Password != null)
                {
                    this.tbSqlPassword.Password = ReadSecurePassword(e.Password);
                }
            }
            else
            {
                if (e.Password != null)
                {
                    this.TbDestSqlPassword.Password = ReadSecurePassword(e.Password);
                }
            }
        }

        private static string ReadSecurePassword(System.Security.SecureString password)
        {
            // The unmanaged copy is zeroed and freed in finally, after the managed string has been
            // built from it.
            IntPtr passwordPtr = Marshal.SecureStringToGlobalAllocUnicode(password);
            try
            {
                return Marshal.PtrToStringUni(passwordPtr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(passwordPtr);
            }
        }

        public MessageBoxResult ShowMessageBoxFromViewModel(MessageBoxShowEventArgs e)
        {
            return MsgBox.Show(this, "SysazoAuditor Data Discovery and Classification", e.MessageText, e.MessageBoxButtons);
        }

        private void MainWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void CmBoxDestDatabases_OnDropDownOpened(object sender, EventArgs e)
        {
            // false selects the destination connection, against the true passed for the central
            // drop-down below. Items are cleared first so each opening shows only the latest list,
            // and a null result leaves the list empty.
            var databaseNames = (DataContext as ViewModel).GetDatabaseNames(TbDestSqlPassword, false);
            this.CmBoxDestDatabases.Items.Clear();
            if (databaseNames != null)
            {
                foreach (string databaseName in databaseNames)
                {
                    this.CmBoxDestDatabases.Items.Add(databaseName);
                }
            }
        }

        private void CmBoxDatabases_OnDropDownOpened(object sender, EventArgs e)
        {
            var databaseNames = (DataContext as ViewModel).GetDatabaseNames(tbSqlPassword, true);
            this.cmBoxDatabases.Items.Clear();
            if (databaseNames != null)
            {
                foreach (string databaseName in databaseNames)
                {
                    this.cmBoxDatabases.Items.Add(databaseName);
                }
            }
        }

    }
}

/*
 * Modal wait window that can be dismissed only through Close(true); OnClosing cancels every other
 * close, including the title bar button.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace GalreVio
{
    /// <summary>
    /// Interaction logic for WaitDlg.xaml
    /// </summary>
    public partial class WaitDlg : Window
    {
        public IntPtr m_intPtrParent = IntPtr.Zero;

        public WaitDlg()
        {
            this.InitializeComponent();
        }

        private bool m_bCloseForcefuly { get; set; }

        /// <summary>
        /// The flag is set before base.Close so that OnClosing, which base.Close triggers, sees it.
        /// </summary>
        public void Close(bool closeForcefuly)
        {
            m_bCloseForcefuly = closeForcefuly;
            base.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (m_bCloseForcefuly)
            {
                base.OnClosing(e);
                return;
            }
            e.Cancel = true;
        }
    }
}

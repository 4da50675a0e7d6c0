/*
 * Replaces the standard message box. Each Show overload that displays a dialog funnels into the
 * five-argument Show, which builds a new dialog, collapses the buttons the MessageBoxButton value
 * does not use, sets or hides the icon and blocks in ShowDialog. The dialog and its result are
 * held in static fields, so only one dialog is tracked at a time. A button handler writes _result,
 * closes the dialog and clears _messageBox, and Show returns _result once ShowDialog comes back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace LicenseActivationWpf
{
    /// <summary>
    /// Interaction logic for MsgBox.xaml
    /// </summary>
    public partial class MsgBox : Window
    {
        /// <summary>
        /// Dialog currently being shown; the static helpers below act on it, so they must run after
        /// Show assigns it.
        /// </summary>
        private static MsgBox _messageBox;
        /// <summary>
        /// Written by the button handlers and read by Show after ShowDialog returns.
        /// </summary>
        private static MessageBoxResult _result = MessageBoxResult.No;
        private MsgBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// YesNo pairs with the information icon and YesNoCancel with the question icon, while
        /// Information, Error and Warning each get a single OK button. Any other value shows
        /// nothing and returns No.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string caption, string msg, MessageBoxType type)
        {
            switch (type)
            {
                case MessageBoxType.ConfirmationWithYesNo:
                    return Show(owner, caption, msg, MessageBoxButton.YesNo, MessageBoxImage.Information);
                case MessageBoxType.ConfirmationWithYesNoCancel:
                    return Show(owner, caption, msg, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                case MessageBoxType.Information:
                    return Show(owner, caption, msg, MessageBoxButton.OK, MessageBoxImage.Information);
                case MessageBoxType.Error:
                    return Show(owner, caption, msg, MessageBoxButton.OK, MessageBoxImage.Error);
                case MessageBoxType.Warning:
                    return Show(owner, caption, msg, MessageBoxButton.OK, MessageBoxImage.Warning);
                default:
                    return MessageBoxResult.No;
            }
        }

        public static MessageBoxResult Show(Window owner, string msg, MessageBoxType type)
        {
            return Show(owner, string.Empty, msg, type);
        }

        public static MessageBoxResult Show(Window owner, string msg)
        {
            return Show(owner, string.Empty, msg, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(Window owner, string caption, string text)
        {
            return Show(owner, caption, text, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(Window owner, string caption, string text, MessageBoxButton button)
        {
            return Show(owner, caption, text, button, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(Window owner, string caption, string text, MessageBoxButton button, MessageBoxImage image)
        {
            _messageBox = new MsgBox();
            _messageBox.txtMsg.Text = text;
            _messageBox.Owner = owner;
            SetVisibilityOfButtons(button);
            SetImageOfMessageBox(image);
            // Blocks until a button handler closes the dialog.
            _messageBox.ShowDialog();
            return _result;
        }

        /// <summary>
        /// Collapsed buttons take no layout space, and InvalidateArrange requests a new layout
        /// pass. Focus goes to OK for OK, to Cancel when Cancel is shown, and to No for YesNo.
        /// </summary>
        private static void SetVisibilityOfButtons(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OK:
                    _messageBox.btnCancel.Visibility = Visibility.Collapsed;
                    _messageBox.btnNo.Visibility = Visibility.Collapsed;
                    _messageBox.btnYes.Visibility = Visibility.Collapsed;
                    _messageBox.InvalidateArrange();
                    _messageBox.btnOk.Focus();
                    break;
                case MessageBoxButton.OKCancel:
                    _messageBox.btnNo.Visibility = Visibility.Collapsed;
                    _messageBox.btnYes.Visibility = Visibility.Collapsed;
                    _messageBox.InvalidateArrange();
                    _messageBox.btnCancel.Focus();
                    break;
                case MessageBoxButton.YesNo:
                    _messageBox.btnOk.Visibility = Visibility.Collapsed;
                    _messageBox.btnCancel.Visibility = Visibility.Collapsed;
                    _messageBox.InvalidateArrange();
                    _messageBox.btnNo.Focus();
                    break;
                case MessageBoxButton.YesNoCancel:
                    _messageBox.btnOk.Visibility = Visibility.Collapsed;
                    _messageBox.InvalidateArrange();
                    _messageBox.btnCancel.Focus();
                    break;
            }
        }

        private static void SetImageOfMessageBox(MessageBoxImage image)
        {
            // Collapsing the image also removes the space it would take.
            if (image == MessageBoxImage.None)
            {
                _messageBox.img.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Warning.png, Question.png, Information.png or Error.png
                _messageBox.SetImage(image + ".png");
            }
        }

        /// <summary>
        /// Maps the clicked button to its MessageBoxResult, and any other sender yields None.
        /// Closing the dialog lets ShowDialog in Show return.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnOk)
            {
                _result = MessageBoxResult.OK;
            }
            else if (sender == btnYes)
            {
                _result = MessageBoxResult.Yes;
            }
            else if (sender == btnNo)
            {
                _result = MessageBoxResult.No;
            }
            else if (sender == btnCancel)
            {
                _result = MessageBoxResult.Cancel;
            }
            else
            {
                _result = MessageBoxResult.None;
            }
            _messageBox.Close();
            _messageBox = null;
        }

        /// <summary>
        /// Dismisses the current dialog with result None.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.None;
            _messageBox.Close();
            _messageBox = null;
        }

        private void SetImage(string imageName)
        {
            // A name such as Question.png becomes /Resources/images/Question.png;
            // RelativeOrAbsolute lets the leading-slash path be accepted without a scheme.
            Uri uri = new Uri(string.Format("/Resources/images/{0}", imageName), UriKind.RelativeOrAbsolute);
            this.img.Source = new BitmapImage(uri);
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be held down, so other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Same as the routed-event overload above, for handlers that pass a plain EventArgs.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            _result = MessageBoxResult.None;
            _messageBox.Close();
            _messageBox = null;
        }
    }
}

using System;

namespace LicenseActivationWpf
{
    /// <summary>
    /// Type of Message Box to be displayed
    /// </summary>
    public enum MessageBoxType
    {
        /// <summary>
        /// Members take the default values 0 to 4, so inserting or reordering them shifts those
        /// values.
        /// </summary>
        ConfirmationWithYesNo,
        ConfirmationWithYesNoCancel,
        Information,
        Error,
        Warning
    };
    /// <summary>
    /// Icon Type
    /// </summary>
    public enum MessageBoxImage
    {
        Warning,
        Question,
        Information,
        Error,
        None
    }
}

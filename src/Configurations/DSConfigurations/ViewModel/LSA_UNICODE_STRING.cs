using System;
using System.Runtime.InteropServices;

namespace RenteZo
{
    /// <summary>
    /// A counted UTF-16 string as LSA takes it: Length and MaximumLength in bytes, Buffer not null-terminated.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct LSA_UNICODE_STRING
    {
        internal ushort Length;
        internal ushort MaximumLength;
        internal IntPtr Buffer;

        /// <summary>
        /// Copies value into unmanaged memory, which the caller frees with Marshal.FreeHGlobal(Buffer).
        /// </summary>
        internal LSA_UNICODE_STRING(string value)
        {
            Buffer = Marshal.StringToHGlobalUni(value);
            Length = (ushort)(value.Length * 2);
            MaximumLength = (ushort)(Length + 2);
        }
    }
}

/*
 * Mirrors the Windows LSA object attributes structure with sequential layout, so its fields
 * marshal to native LSA calls in declared order.
 */
using System;
using System.Runtime.InteropServices;

namespace RenteZo
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct LSA_OBJECT_ATTRIBUTES
    {
        internal int Length;
        internal IntPtr RootDirectory;
        internal IntPtr ObjectName;
        internal int Attributes;
        internal IntPtr SecurityDescriptor;
        internal IntPtr SecurityQualityOfService;
    }
}

/*
 * Declares the printer state event delegate and two sequentially laid out structs matching the
 * Win32 spooler DRIVER_INFO_1 and PRINTER_INFO_5 records, whose IntPtr fields point to unmanaged
 * strings.
 */
using System.Runtime.InteropServices;

using Interfaces;

namespace PrintModule
{
	public delegate void PrinterStateEventHandler(object sender,PrinterStateEventArgs ea);

 [StructLayout(LayoutKind.Sequential)]
    public struct _DRIVER_INFO_1
{ 
   public System.IntPtr pDriverName;
}

 [StructLayout(LayoutKind.Sequential)]
    public struct _PRINTER_INFO_5
{ 
   public System.IntPtr pPrinterName;
   public System.IntPtr pPortName;
   public uint Attributes;
   public uint DeviceNotSelectedTimeout;
   public uint TransmissionRetryTimeout;
}
}

/*
 * Drives one print job from the command line, taking every printer-specific byte sequence from the
 * configured provider and sending it through Rs232 in a fixed order: reset, an optional state
 * enquiry, start, the text, then cut. The exit code is 0 after printing or when the OS driver is
 * named, 1 for an unknown provider or any port error, and 2 when the printer reports PRINT_FAIL.
 */
using System;
using System.Threading;
using Interfaces;
using PrintModule;
using PrintModule.Utils;
using RS232;

namespace PrintDemo
{
	/// <summary>
	/// Does the host's part: loads the provider that hardware.config names, asks the printer's
	/// state and prints the command-line arguments, one a line.
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			string sType=HardwareConfigLoader.LoadPrinterCmdProviderType();
			// An empty name skips CreateInstance, and a name not found in the provider assembly
			// also gives null there; both cases end with exit code 1.
			PrinterCmdProvider provider=sType==""?null:(PrinterCmdProvider)typeof(PrinterCmdProvider).Assembly.CreateInstance(sType);
			if(provider==null)
			{
				Console.WriteLine("В hardware.config не задан известный PrinterCmdProviderType: \""+sType+"\"");
				return 1;
			}
			bool IsDriver;
			Interfaces.PrintPortSettings pps=provider.ParseHardwareProps(HardwareConfigLoader.LoadProviderSettings(),out IsDriver);
			Console.WriteLine(provider.Description());
			Console.WriteLine(pps.ToString());
			if(IsDriver)
			{
				Console.WriteLine("Печать идёт через драйвер принтера ОС, а его здесь нет.");
				return 0;
			}
			Rs232 rs=new Rs232();
			try
			{
				rs.Open(pps.Port,pps.BaudRate,pps.DataBit,pps.Parity,pps.StopBit,512);
				rs.Write(provider.Reset());
				Thread.Sleep(provider.TimeoutAfterReset);
				if(provider.CanStateEnquiry)
				{
					rs.Write(provider.PrinterState());
					// Read throws when fewer than StateBytesLength bytes arrive in time; the catch
					// below turns that into exit code 1, and finally still closes the port.
					rs.Read(provider.StateBytesLength);
					PrinterState ps=provider.ParseStateBytes(rs.InputStream);
					Console.WriteLine("CanPrint={0}, PaperOut={1}, Details={2}",ps.CanPrint,ps.PaperOut,ps.Details);
					if(ps.CanPrint==CanPrintEnum.PRINT_FAIL)
					{
						Console.WriteLine("Принтер не готов, печать отменена.");
						return 2;
					}
				}
				rs.Write(provider.StartPrint());
				rs.Write(provider.StrToBytes(string.Join(Environment.NewLine,args)));
				rs.Write(provider.Cut());
				Console.WriteLine("Напечатано.");
				return 0;
			}
			catch(Exception e)
			{
				Console.WriteLine("Ошибка порта: "+e.Message);
				return 1;
			}
			finally
			{
				rs.Close();
			}
		}
	}
}

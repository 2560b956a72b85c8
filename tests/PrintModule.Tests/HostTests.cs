/*
 * Runs PrintDemo.exe as a separate process, once with a hardware.config written to select the
 * driver path and once against a StandInPrinter. Each time it checks the program's output and the
 * bytes the printer received.
 */
using System;
using System.IO;
using PrintModule.Utils;
using Xunit;

namespace PrintModule.Tests
{
	public class HostTests
	{
		static string Hex(byte[] bytes)
		{
			// Lower-case hex with single spaces is the form Received returns, so expected commands
			// can be found in it by substring.
			return BitConverter.ToString(bytes).Replace('-',' ').ToLower();
		}

		[Fact]
		public void HardwareConfigNamesTheProviderAndItsSettings()
		{
			// the test host's own folder has no hardware.config
			Assert.Equal("",HardwareConfigLoader.LoadPrinterCmdProviderType());
			Assert.Empty(HardwareConfigLoader.LoadProviderSettings());

			// The demo and its assemblies are copied to a fresh folder so that the hardware.config
			// written beside them is the one it reads.
			string dir=StandInPrinter.NewDirectory();
			foreach(string file in new string[]{"PrintDemo.exe","PrintModule.dll","RS232.dll"})
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,file),Path.Combine(dir,file));
			// Spaces around the type name must not stop the provider from loading, and Port=Driver
			// must become port 100 and take the driver branch, so no port is opened.
			File.WriteAllText(Path.Combine(dir,"hardware.config"),
				"<hardware><printer><PrinterCmdProviderType> PrintModule.EpsonLikeProvider </PrinterCmdProviderType>"+
				"<ProviderSettings><add key=\"Port\" value=\"Driver\"/><add key=\"BaudRate\" value=\"4800\"/></ProviderSettings></printer></hardware>");
			string output=StandInPrinter.RunDemo(dir,null,"");
			Directory.Delete(dir,true);
			Assert.Contains("Принтеры Epson",output);
			Assert.Contains("Port=100, BaudRate=4800",output);
			Assert.Contains("драйвер",output);
		}

		[Fact]
		public void TheExamplePrintsOnTheStandInAfterAskingItsState()
		{
			StarProvider star=new StarProvider();
			using(StandInPrinter printer=new StandInPrinter("star",false))
			{
				string output=StandInPrinter.RunDemo(AppDomain.CurrentDomain.BaseDirectory,printer.Path,"\"Чек 1\" \"Итого 100\"");
				Assert.Contains("PaperOut=False",output);
				string received=printer.Received();
				int at=0;
				foreach(byte[] part in new byte[][]{star.Reset(),star.PrinterState(),star.StartPrint(),star.StrToBytes("Чек 1\nИтого 100"),star.Cut()})
				{
					// Each search starts where the previous part was found, so the five parts must
					// arrive in this order.
					at=received.IndexOf(Hex(part),at);
					Assert.True(at>=0,Hex(part)+" not in "+received);
				}
			}
			using(StandInPrinter printer=new StandInPrinter("star",true))
			{
				string output=StandInPrinter.RunDemo(AppDomain.CurrentDomain.BaseDirectory,printer.Path,"\"Чек 1\"");
				Assert.Contains("PaperOut=True",output);
				Assert.DoesNotContain(Hex(star.StartPrint()),printer.Received());
			}
		}
	}
}

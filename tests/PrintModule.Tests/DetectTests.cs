/*
 * Probes a serial port through a StandInPrinter process that answers like a given make, and checks
 * which providers claim the port and what they send while probing.
 */
using System;
using RS232;
using Xunit;

namespace PrintModule.Tests
{
	public class DetectTests
	{
		// COM port 11 is the stand-in's device
		static PrintPortSettings Com11(StandInPrinter printer)
		{
			// The variable is process-wide, so it stays set for later calls until the last test
			// clears it; Rs232.Open reads it to map port 11 to the device.
			Environment.SetEnvironmentVariable("RS232_COM11",printer.Path);
			// Item 1 of StarProvider's four candidates is the 9600-baud one, which is why the
			// Epson-like caption below reports 9600.
			return new StarProvider().GetPortSettings(11)[1];
		}

		[Fact]
		public void StarAndSwecoinAreFoundOnTheirPort()
		{
			using(StandInPrinter printer=new StandInPrinter("star",false))
			{
				Assert.True(new StarProvider().Detect(Com11(printer)));
				Assert.Contains("1b 06 01 05",printer.Received());
			}
			using(StandInPrinter printer=new StandInPrinter("swecoin",false))
			{
				SwecoinProvider swecoin=new SwecoinProvider();
				Assert.True(swecoin.Detect(Com11(printer)));
				Assert.Equal("Swecoin stand-in printer",swecoin.Caption());
			}
		}

		[Fact]
		public void CustomSerialIsFoundByTheCallersProbe()
		{
			CustomV80SProvider custom=new CustomV80SProvider();
			// CustomDetect is false for this make, so the test runs the probe itself: write
			// DetectBytes, read DetectBytesLength bytes, and pass them to ParseDetectBytes.
			Assert.False(custom.CustomDetect());
			using(StandInPrinter printer=new StandInPrinter("custom",false))
			{
				PrintPortSettings pps=Com11(printer);
				Rs232 rs=new Rs232();
				rs.Open(pps.Port,pps.BaudRate,pps.DataBit,pps.Parity,pps.StopBit,512);
				rs.Write(custom.DetectBytes());
				rs.Read(custom.DetectBytesLength());
				rs.Close();
				Assert.True(custom.ParseDetectBytes(rs.InputStream));
			}
			Assert.False(custom.ParseDetectBytes(new byte[]{0x23}));
			Assert.False(custom.ParseDetectBytes(new byte[0]));
		}

		[Fact]
		public void NothingIsFoundWhereNothingAnswers()
		{
			// the Citizen stand-in answers neither the Star nor the Swecoin query
			using(StandInPrinter printer=new StandInPrinter("citizen",false))
			{
				PrintPortSettings pps=Com11(printer);
				Assert.False(new StarProvider().Detect(pps));
				Assert.False(new SwecoinProvider().Detect(pps));
				// the driver-only makes never probe a port; Epson-like takes any settings
				Assert.False(new Star100Provider().Detect(pps));
				Assert.False(new CitizenCBM1000Provider().Detect(pps));
				Assert.False(new SysFutureAV268Provider().Detect(pps));
				Assert.False(new CustomV80UProvider().Detect(pps));
				EpsonLikeProvider epson=new EpsonLikeProvider();
				Assert.True(epson.Detect(pps));
				Assert.Equal("EPSON Like Provider (Cкорость: 9600)",epson.Caption());
			}
			Environment.SetEnvironmentVariable("RS232_COM11",null);
			// With the variable cleared, port 11 maps to /dev/ttyS10, and Detect answers false
			// there instead of throwing.
			Assert.False(new StarProvider().Detect(new PrintPortSettings(11,9600,Rs232.DataParity.dpNone,Rs232.DataStopBit.sbOneStopBit,8)));
		}
	}
}

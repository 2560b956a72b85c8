/*
 * Feeds hand-made status replies to each make's ParseStateBytes and ParseDetectBytes and checks
 * the verdict. Blocking conditions and malformed replies give PRINT_FAIL, while warnings give
 * PRINT_OK with PaperOut set.
 */
using Interfaces;
using Xunit;

namespace PrintModule.Tests
{
	public class StatusTests
	{
		// Sends the make's enquiry as a host does and parses the reply it would read back.
		static PrinterState Ask(PrinterCmdProvider p,byte[] reply)
		{
			// Ask fails unless the make supports enquiry, has a non-empty query, and expects
			// exactly as many bytes as the reply holds. The arrays below therefore fix each
			// StateBytesLength: 9 for Star, 2 for Swecoin, 6 for Custom, and 1 for Citizen and
			// SysFuture.
			Assert.True(p.CanStateEnquiry);
			Assert.NotEmpty(p.PrinterState());
			Assert.Equal(p.StateBytesLength,reply.Length);
			return p.ParseStateBytes(reply);
		}

		[Fact]
		public void EachMakeReportsReadyAndPaperOut()
		{
			// A Star reply must start with 0x23; bit 0x08 of byte 5 then marks paper out, which
			// fails with CONSTERRPAPEROUT.
			Assert.Equal(CanPrintEnum.PRINT_OK,Ask(new StarProvider(),new byte[]{0x23,0,0,0,0,0,0,0,0}).CanPrint);
			PrinterState star=Ask(new StarProvider(),new byte[]{0x23,0,0,0,0,0x08,0,0,0});
			Assert.Equal(CanPrintEnum.PRINT_FAIL,star.CanPrint);
			Assert.True(star.PaperOut);
			Assert.Equal(PrinterCmdProvider.CONSTERRPAPEROUT,star.Details);

			Assert.Equal(CanPrintEnum.PRINT_OK,Ask(new SwecoinProvider(),new byte[]{0,0}).CanPrint);
			// Swecoin reports paper out in bit 0x01 of its second byte.
			Assert.True(Ask(new SwecoinProvider(),new byte[]{0,0x01}).PaperOut);

			Assert.Equal(CanPrintEnum.PRINT_OK,Ask(new CustomV80SProvider(),new byte[6]).CanPrint);
			// For Custom, bit 0x01 of byte 2 blocks printing and sets PaperOut.
			PrinterState custom=Ask(new CustomV80SProvider(),new byte[]{0,0,0x01,0,0,0});
			Assert.Equal(CanPrintEnum.PRINT_FAIL,custom.CanPrint);
			Assert.True(custom.PaperOut);

			Assert.Equal(CanPrintEnum.PRINT_OK,Ask(new CitizenCBM1000Provider(),new byte[]{0}).CanPrint);
			// Citizen's 0x0C and SysFuture's 0x04 both block printing and set PaperOut.
			PrinterState citizen=Ask(new CitizenCBM1000Provider(),new byte[]{0x0C});
			Assert.Equal(CanPrintEnum.PRINT_FAIL,citizen.CanPrint);
			Assert.True(citizen.PaperOut);

			Assert.Equal(CanPrintEnum.PRINT_OK,Ask(new SysFutureAV268Provider(),new byte[]{0}).CanPrint);
			PrinterState sysFuture=Ask(new SysFutureAV268Provider(),new byte[]{0x04});
			Assert.Equal(CanPrintEnum.PRINT_FAIL,sysFuture.CanPrint);
			Assert.True(sysFuture.PaperOut);

			// These two makes have no enquiry, so a host skips the state check for them.
			Assert.False(new EpsonLikeProvider().CanStateEnquiry);
			Assert.False(new CustomV80UProvider().CanStateEnquiry);
		}

		[Fact]
		public void StarRejectsRepliesThatAreNotAStarStatus()
		{
			StarProvider p=new StarProvider();
			// Both replies fail: one starts with 0x22 instead of 0x23, and the other has 0x01 in
			// byte 3.
			Assert.Equal(CanPrintEnum.PRINT_FAIL,p.ParseStateBytes(new byte[]{0x22,0,0,0,0,0,0,0,0}).CanPrint);
			Assert.Equal(CanPrintEnum.PRINT_FAIL,p.ParseStateBytes(new byte[]{0x23,0,0,0x01,0,0,0,0,0}).CanPrint);
			// bit 0x10 of bytes 0 to 3 is always zero in a Star status
			Assert.False(p.ParseDetectBytes(new byte[]{0x33,0,0,0,0,0,0,0,0}));
			Assert.False(p.ParseDetectBytes(new byte[]{0x23,0,0x10,0,0,0,0,0,0}));
			// A four-byte reply is too short for the nine-byte Star status and fails.
			Assert.Equal(CanPrintEnum.PRINT_FAIL,p.ParseStateBytes(new byte[]{0x23,0,0,0}).CanPrint);
			Assert.False(p.ParseDetectBytes(null));
		}

		[Fact]
		public void WarningsDoNotStopPrinting()
		{
			// paper near its end, and Star's cutter error, are reported but do not block
			PrinterState star=new StarProvider().ParseStateBytes(new byte[]{0x23,0,0,0x08,0,0x04,0,0,0});
			Assert.Equal(CanPrintEnum.PRINT_OK,star.CanPrint);
			// PaperOut is set while CanPrint stays PRINT_OK, so a host must decide on CanPrint
			// alone. The Details text lists the cutter error before the near-end warning.
			Assert.True(star.PaperOut);
			Assert.Equal("Ошибка обрезчика. "+PrinterCmdProvider.CONSTERRPAPERNEAROUT,star.Details);
			PrinterState citizen=new CitizenCBM1000Provider().ParseStateBytes(new byte[]{0x01});
			Assert.Equal(CanPrintEnum.PRINT_OK,citizen.CanPrint);
			Assert.True(citizen.PaperOut);
			Assert.Equal(CanPrintEnum.PRINT_OK,new CustomV80SProvider().ParseStateBytes(new byte[]{0,0,0x04,0,0,0}).CanPrint);
		}

		[Fact]
		public void StatusBitsThatStopPrinting()
		{
			// Swecoin: the top bit of the first byte
			Assert.Equal(CanPrintEnum.PRINT_FAIL,new SwecoinProvider().ParseStateBytes(new byte[]{0x80,0}).CanPrint);
			// Star: cover open
			Assert.Equal(CanPrintEnum.PRINT_FAIL,new StarProvider().ParseStateBytes(new byte[]{0x23,0,0x20,0,0,0,0,0,0}).CanPrint);
			// Custom: cutter error in byte 5
			Assert.Equal(CanPrintEnum.PRINT_FAIL,new CustomV80SProvider().ParseStateBytes(new byte[]{0,0,0,0,0,0x01}).CanPrint);
			// SysFuture: cover open
			Assert.Equal(CanPrintEnum.PRINT_FAIL,new SysFutureAV268Provider().ParseStateBytes(new byte[]{0x08}).CanPrint);
		}

		[Fact]
		public void RepliesOfTheWrongLengthAreErrors()
		{
			// Custom expects 6 bytes and Citizen 1, so replies of 5 and 2 bytes both fail.
			Assert.Equal(CanPrintEnum.PRINT_FAIL,new CustomV80SProvider().ParseStateBytes(new byte[5]).CanPrint);
			Assert.Equal(CanPrintEnum.PRINT_FAIL,new CitizenCBM1000Provider().ParseStateBytes(new byte[2]).CanPrint);
			Assert.Equal(CanPrintEnum.PRINT_FAIL,new SysFutureAV268Provider().ParseStateBytes(null).CanPrint);
			// no reply at all
			Assert.Equal(CanPrintEnum.PRINT_FAIL,new CitizenCBM1000Provider().ParseStateBytes(new byte[0]).CanPrint);
			Assert.Equal(CanPrintEnum.PRINT_FAIL,new SysFutureAV268Provider().ParseStateBytes(new byte[0]).CanPrint);
		}
	}
}

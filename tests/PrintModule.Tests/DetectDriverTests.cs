/*
 * Checks how providers recognise an OS printer-driver name: which names each make accepts, and
 * what Caption returns afterwards.
 */
using Xunit;

namespace PrintModule.Tests
{
	public class DetectDriverTests
	{
		[Fact]
		public void DriverNamesAreMatchedAndShownAsCaption()
		{
			CitizenCBM1000Provider citizen=new CitizenCBM1000Provider();
			Assert.True(citizen.DetectDriver("Citizen CBM1000 Type II"));
			Assert.Equal("Citizen CBM1000 Type II",citizen.Caption());
			Star100Provider star100=new Star100Provider();
			Assert.True(star100.DetectDriver("Star TSP100 Cutter"));
			Assert.Equal("Star TSP100 Cutter",star100.Caption());
			CustomV80UProvider custom=new CustomV80UProvider();
			Assert.True(custom.DetectDriver("CUSTOM VKP80 USB"));
			Assert.Equal("CUSTOM VKP80 USB",custom.Caption());
			EpsonLikeProvider epson=new EpsonLikeProvider();
			Assert.True(epson.DetectDriver("POS-80"));
			// Epson-like accepts the generic name POS-80 and wraps it in its own caption, while
			// the named makes return the driver name unchanged.
			Assert.Equal("EPSON Like Provider (через драйвер принтера POS-80)",epson.Caption());
			Assert.False(epson.ExactDetect());
			Assert.True(citizen.ExactDetect());
		}

		[Fact]
		public void OtherNamesAreNotTakenForTheMake()
		{
			// All of these are refused: another make's name, a different model of the same make,
			// null, and a USB name offered to the serial Custom.
			Assert.False(new CitizenCBM1000Provider().DetectDriver("Star TSP100"));
			Assert.False(new Star100Provider().DetectDriver("Star TSP650"));
			Assert.False(new CustomV80UProvider().DetectDriver(null));
			Assert.False(new CustomV80SProvider().DetectDriver("CUSTOM VKP80"));
			Assert.False(new StarProvider().DetectDriver("Star TSP100"));
		}
	}
}

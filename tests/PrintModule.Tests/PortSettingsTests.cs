/*
 * Checks how providers turn configuration keys into port settings, how those settings survive a
 * StoredString round trip, and which candidates GetPortSettings offers for probing.
 */
using System.Collections.Specialized;
using PrintModule;
using Xunit;

namespace PrintModule.Tests
{
	public class PortSettingsTests
	{
		/// <summary>
		/// Every key is set, so only the Port value differs between callers.
		/// </summary>
		static NameValueCollection Props(string port)
		{
			NameValueCollection nv=new NameValueCollection();
			nv.Add("Port",port);
			nv.Add("BaudRate","4800");
			nv.Add("DataBit","7");
			nv.Add("Parity","0");
			nv.Add("StopBit","1");
			return nv;
		}

		[Fact]
		public void ParseHardwarePropsGivesSettingsThatReadBack()
		{
			bool isDriver;
			PrintPortSettings pps=new StarProvider().ParseHardwareProps(Props("3"),out isDriver);
			Assert.False(isDriver);
			PrintPortSettings back=new PrintPortSettings();
			// Copying StoredString into a fresh instance must restore the port, baud rate, data
			// bits, parity and stop bit.
			back.StoredString=pps.StoredString;
			Assert.Equal(new int[]{3,4800,7},new int[]{back.Port,back.BaudRate,back.DataBit});
			Assert.Equal(pps.Parity,back.Parity);
			Assert.Equal(pps.StopBit,back.StopBit);
			Assert.StartsWith("Настр.порта: Port=3, BaudRate=4800,",back.ToString());
		}

		[Fact]
		public void DriverPortAndMissingKeys()
		{
			bool isDriver;
			// The value Driver gives port 100 and sets isDriver, for the serial Swecoin as well as
			// for Epson-like.
			Assert.Equal(100,new SwecoinProvider().ParseHardwareProps(Props("Driver"),out isDriver).Port);
			Assert.True(isDriver);
			Assert.Equal(100,new EpsonLikeProvider().ParseHardwareProps(Props("Driver"),out isDriver).Port);
			Assert.True(isDriver);
			// missing keys keep each family's defaults
			PrintPortSettings epson=new EpsonLikeProvider().ParseHardwareProps(new NameValueCollection(),out isDriver);
			Assert.Equal(new int[]{5,19200},new int[]{epson.Port,epson.BaudRate});
			Assert.False(isDriver);
			PrintPortSettings swecoin=new SwecoinProvider().ParseHardwareProps(new NameValueCollection(),out isDriver);
			Assert.Equal(new int[]{1,9600},new int[]{swecoin.Port,swecoin.BaudRate});
			// the USB Custom ignores the keys and always goes through the driver
			Assert.Equal(22222,new CustomV80UProvider().ParseHardwareProps(Props("3"),out isDriver).Port);
			Assert.True(isDriver);
		}

		[Fact]
		public void StoredStringOverridesOnlyWhatItNames()
		{
			PrintPortSettings pps=new PrintPortSettings();
			// Pairs are separated by |. The unknown key is ignored, and the fields not named keep
			// the defaults Port 1 and DataBit 8.
			pps.StoredString="BaudRate=38400|Unknown=1";
			Assert.Equal(new int[]{1,38400,8},new int[]{pps.Port,pps.BaudRate,pps.DataBit});
		}

		[Fact]
		public void GetPortSettingsListsTheCandidatesOfEachMake()
		{
			// There is one candidate per baud rate, in this order. BaudRates asks for port 2, and
			// the last assert shows that the requested port is used for every candidate.
			Assert.Equal(new int[]{4800,9600,19200,38400},BaudRates(new StarProvider()));
			Assert.Equal(new int[]{9600},BaudRates(new SwecoinProvider()));
			Assert.Equal(new int[]{9600,19200},BaudRates(new EpsonLikeProvider()));
			Assert.Equal(new int[]{38400},BaudRates(new StarProviderGraphics()));
			Assert.All(new StarProvider().GetPortSettings(7),pps=>Assert.Equal(7,pps.Port));
		}

		static int[] BaudRates(PrinterCmdProvider provider)
		{
			PrintPortSettings[] all=provider.GetPortSettings(2);
			int[] rates=new int[all.Length];
			for(int i=0;i<all.Length;i++)
				rates[i]=all[i].BaudRate;
			return rates;
		}
	}
}

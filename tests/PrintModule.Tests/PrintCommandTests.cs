/*
 * Compares the command bytes each provider builds for reset, start, text, size, alignment, font,
 * feed and cut against fixed hex strings. It also checks text encodings and line wrapping.
 */
using System;
using System.Text;
using Xunit;

namespace PrintModule.Tests
{
	// App.config sets PrinterLFBeforeCut to 2.
	public class PrintCommandTests
	{
		static string Hex(byte[] bytes)
		{
			// BitConverter gives upper-case hex joined by dashes, the form of every expected
			// string here.
			return BitConverter.ToString(bytes);
		}

		[Fact]
		public void EpsonLikeTurnsAJobIntoCommandBytes()
		{
			EpsonLikeProvider p=new EpsonLikeProvider();
			Assert.Equal("",Hex(p.Reset()));
			Assert.Equal("1B-74-11-1B-33-19-1B-61-00-1D-21-00-1B-4D-01",Hex(p.StartPrint()));
			Assert.Equal("97-A5-AA-20-31",Hex(p.StrToBytes("Чек 1")));
			// BytesToStr must undo StrToBytes for Cyrillic text.
			Assert.Equal("Чек 1",p.BytesToStr(p.StrToBytes("Чек 1")));
			Assert.Equal("1D-21-02",Hex(p.FontSize(2)));
			Assert.Equal("1D-21-03",Hex(p.FontSize(3,1)));
			Assert.Equal("1B-61-01",Hex(p.Align(1)));
			Assert.Equal("1B-4D-00",Hex(p.Font(0)));
			// FEED(n) writes n LF CR pairs, and Cut starts with two of them because
			// PrinterLFBeforeCut is 2.
			Assert.Equal("0A-0D-0A-0D-0A-0D",Hex(p.FEED(3)));
			Assert.Equal("0A-0D-0A-0D-1B-6D",Hex(p.Cut()));
		}

		[Fact]
		public void EachMakeHasItsOwnCutAndStart()
		{
			Assert.Equal("0A-0D-0A-0D-1B-64-30-0A-00",Hex(new StarProvider().Cut()));
			Assert.Equal("18-1B-43-0A-00-1B-1D-74-0A",Hex(new StarProvider().StartPrint()));
			// Star TSP100 feeds with ESC a n, a fixed 3 lines before its cut
			Assert.Equal("1B-61-03-1B-64-31",Hex(new Star100Provider().Cut()));
			Assert.Equal("18-1E-1B-1D-74-0A",Hex(new Star100Provider().StartPrint()));
			Assert.Equal("18",Hex(new Star100Provider().Reset()));
			Assert.Equal("1E",Hex(new SwecoinProvider().Cut()));
			Assert.Equal("1B-3F",Hex(new SwecoinProvider().Reset()));
			Assert.Equal("1B-69-1D-65-20-03-14",Hex(new CustomV80SProvider().Cut()));
			Assert.Equal("1D-65-02",Hex(new CustomV80SProvider().StartPrint()));
			Assert.Equal("1B-40",Hex(new CitizenCBM1000Provider().Reset()));
			Assert.Equal("1B-69",Hex(new SysFutureAV268Provider().Cut()));
			Assert.Equal("",Hex(new StarProviderGraphics().StartPrint()));
		}

		[Fact]
		public void SizeAlignAndFontRulesOfEachMake()
		{
			// Star takes sizes in tens
			Assert.Equal("1B-69-02-02",Hex(new StarProvider().FontSize(20)));
			// Each argument is divided by ten: 5 gives 00 and 30 gives 03. A single argument of 20
			// sets both bytes to 02.
			Assert.Equal("1B-69-00-03",Hex(new StarProvider().FontSize(5,30)));
			Assert.Equal("1B-1D-61-02",Hex(new StarProvider().Align(2)));
			// Swecoin knows only normal and double
			Assert.Equal("1B-68-01-1B-77-01",Hex(new SwecoinProvider().FontSize(3)));
			// Each dimension is 01 when non-zero and 00 when zero: 3 gives 01 for both, and width
			// 0 with height 2 gives 00 then 01.
			Assert.Equal("1B-68-00-1B-77-01",Hex(new SwecoinProvider().FontSize(0,2)));
			Assert.Equal("1B-68-00-1B-77-00",Hex(new SwecoinProvider().Font(0)));
			Assert.Equal("1B-4E-01",Hex(new SwecoinProvider().Align(1)));
			// SysFuture has one enlarged mode and no alignment
			Assert.Equal("1B-21-19",Hex(new SysFutureAV268Provider().FontSize(2)));
			// Width 0 with height 3 still gives the normal mode, and Font(1) gives the same
			// enlarged byte as FontSize(2).
			Assert.Equal("1B-21-00",Hex(new SysFutureAV268Provider().FontSize(0,3)));
			Assert.Equal("1B-21-19",Hex(new SysFutureAV268Provider().Font(1)));
			Assert.Equal("",Hex(new SysFutureAV268Provider().Align(1)));
		}

		[Fact]
		public void EncodingsAndLineWrapping()
		{
			Assert.Equal(Encoding.Default.GetBytes("Чек"),new SwecoinProvider().StrToBytes("Чек"));
			Assert.Equal("",new SwecoinProvider().BytesToStr(new SwecoinProvider().StrToBytes(null)));
			Assert.Equal("Чек",new StarProvider().BytesToStr(new StarProvider().StrToBytes("Чек")));
			string line=new string('а',100);
			string wrapped=new string('а',48)+Environment.NewLine+new string('а',48)+Environment.NewLine+"аааа"+Environment.NewLine+Environment.NewLine+"б";
			// SysFuture encodes in code page 866 and wraps at 48 characters, so the 100-letter
			// line becomes 48, 48 and 4. CRLF and LF both end a line, the empty line is kept, and
			// Environment.NewLine separates all lines.
			Assert.Equal(Encoding.GetEncoding(866).GetBytes(wrapped),new SysFutureAV268Provider().StrToBytes(line+"\r\n\nб"));
		}
	}
}

/*
 * Checks that StarProviderGraphics renders text to a bitmap and sends it as 24-dot raster bands,
 * and that tags in the text change how it is drawn.
 */
using System.Collections;
using System.Drawing;
using Xunit;

namespace PrintModule.Tests
{
	public class GraphicsTests
	{
		// Splits StrToBytes' output into its 24-dot bands and returns the column count of each.
		static int[] Bands(byte[] bytes)
		{
			Assert.Equal(new byte[]{0x1B,0x40,0x1B,0x30},new byte[]{bytes[0],bytes[1],bytes[2],bytes[3]});
			ArrayList columns=new ArrayList();
			// Only the first four bytes are checked, and band parsing starts at byte 28. Each band
			// is 10 fixed bytes, then a two-byte column count with the low byte first, then three
			// bytes (24 dots) per column. For 550 columns the count bytes are 0x26 and 0x02, since
			// 38 + 2*256 = 550, and the band takes 12 + 1650 bytes.
			int pos=28;
			while(pos<bytes.Length)
			{
				Assert.Equal(new byte[]{0x1B,0x49,0x18,0x1B,0x1D,0x41,0x85,0x00,0x1B,0x58},Slice(bytes,pos,10));
				int count=bytes[pos+10]+bytes[pos+11]*256;
				columns.Add(count);
				pos+=12+3*count;
			}
			// Landing exactly on the end proves that no stray bytes follow the last band.
			Assert.Equal(bytes.Length,pos);
			return (int[])columns.ToArray(typeof(int));
		}

		static byte[] Slice(byte[] bytes,int start,int length)
		{
			byte[] part=new byte[length];
			System.Array.Copy(bytes,start,part,0,length);
			return part;
		}

		[Fact]
		public void StrToBytesSendsThePictureAsBands()
		{
			StarProviderGraphics p=new StarProviderGraphics();
			string text="Чек 1\r\nИтого 100";
			Bitmap bm=p.CreateBitMap(text);
			int[] bands=Bands(p.StrToBytes(text));
			Assert.Equal(550,bm.Width);
			// There is one band per started 24 rows, so a 50-row bitmap gives (50+23)/24 = 3
			// bands.
			Assert.Equal((bm.Height+23)/24,bands.Length);
			Assert.True(bands[0]>1);
		}

		[Fact]
		public void TagLinesChangeHowTheTextIsDrawn()
		{
			StarProviderGraphics p=new StarProviderGraphics();
			int left=Bands(p.StrToBytes("Итого"))[0];
			Assert.True(Bands(p.StrToBytes("<align=2>\nИтого"))[0]>left+400);
			Assert.True(Bands(p.StrToBytes("<align=1>\nИтого"))[0]>left+200);
			Assert.True(p.CreateBitMap("<fontsize=1>\nИтого").Height>p.CreateBitMap("Итого").Height);
			Assert.True(Bands(p.StrToBytes("<bold=1>\nИтого"))[0]>left);
			// a tag changes only the lines after it, and empty lines add no height
			Assert.Equal(p.CreateBitMap("Итого").Height,p.CreateBitMap("Итого\n\n<fontsize=1>").Height);
		}

		[Fact]
		public void GetStringsByPatternPutsTagsOnLinesOfTheirOwnAndWraps()
		{
			Assert.Equal(new string[]{"<align=1>","Итого","<bold=1>","100",""},
				Interfaces.Utils.GetStringsByPattern("<align=1>Итого<bold=1>100\r\n",60));
			Assert.Equal(new string[]{"abcd","ef","","<fontsize=1>"},
				Interfaces.Utils.GetStringsByPattern("abcdef\n\n<fontsize=1>",4));
		}
	}
}

/*
 * Prints text on STAR printers as a raster image rather than as character codes. StrToBytes
 * renders the text with CreateBitMap, which reads tag lines for alignment, bold and size and draws
 * the other lines; ConvertGraphicsToBytes then slices the picture into 24-dot bands of three-byte
 * columns, and StrToBytes wraps each band in command bytes. Port settings are fixed to one serial
 * configuration.
 */
using System;
using System.Collections;
using System.Drawing;

using Interfaces;

namespace PrintModule
{
    public class StarProviderGraphics : StarProvider
    {
        #region StarProvider implementation
        /// <summary>
        /// No start prefix is sent; the setup bytes are emitted by StrToBytes instead.
        /// </summary>
        public override byte[] StartPrint()
        {
            return new byte[0];
        }

public override bool CustomDetect(){return true;}

public override bool replaceTagInPattern()
{
return false;
}

        /// <summary>
        /// Returns a single setting for the given port: 38400 baud, no parity, one stop bit, eight
        /// data bits.
        /// </summary>
        public override PrintPortSettings[] GetPortSettings(int Port)
        {
            ArrayList alPortNames = new ArrayList();
			alPortNames.Add(new PrintPortSettings(Port,38400,RS232.Rs232.DataParity.dpNone, RS232.Rs232.DataStopBit.sbOneStopBit, 8));
            return (PrintPortSettings[]) alPortNames.ToArray(typeof (PrintPortSettings));
        }

        public override byte[] StrToBytes(string s)
        {
            Bitmap bm=CreateBitMap(s);
            ArrayList bytes = new ArrayList();
            // The same fixed header precedes the image data on every call.
            bytes.AddRange(new byte[] { 0x1B, 0x40, 0x1B, 0x30, 0x1B, 0x1E, 0x41, 0x00, 0x1B, 0x1E, 0x43, 0x30 });
            bytes.AddRange(new byte[] {0x1B,0x1D,0x18,0x07,0x00,0x0A,0x00,0x00,0x1B,0x1F,0x70,0x02});
            bytes.AddRange(new byte[] { 0x1B, 0x1F, 0x70, 0x01 });

            ArrayList imgs = ConvertGraphicsToBytes(bm);
            bm.Dispose();
            
            foreach (ArrayList a in imgs)
            {
                bytes.AddRange(new byte[] { 0x1B, 0x49, 0x18 });
                bytes.AddRange(new byte[] { 0x1B,0x1D,0x41,0x85,0x00});
                // Each band's column count goes out in two bytes, low byte first; 300 columns give
                // plo 44 and phi 1. Bands are at most 550 columns wide, so the count always fits.
                byte plo=(byte)a.Count;
                byte phi=(byte)(a.Count>>8);
                bytes.AddRange(new byte[] { 0x1B, 0x58, plo, phi });
                for (int i = 0; i < a.Count; i++)
                    bytes.AddRange((byte[])a[i]);
            }

            return (byte[]) bytes.ToArray(typeof (byte));
        }

        /// <summary>
        /// Walks the bitmap in bands of 24 rows; each column yields three bytes covering rows y to
        /// y+7, y+8 to y+15 and y+16 to y+23. Trailing columns with no black dot are dropped, so
        /// short lines send less data.
        /// </summary>
        private ArrayList ConvertGraphicsToBytes(Bitmap bm)
        {
            ArrayList lines = new ArrayList();

            for (int y = 0; y < bm.Height; y += 24)
            {
                ArrayList bytes = new ArrayList();
                for (int x = 0; x < bm.Width; x++)
                {
                    byte b1 = this.getBytefromImage(bm, x, y, y + 7);
                    byte b2 = this.getBytefromImage(bm, x, y + 8, y + 15);
                    byte b3 = this.getBytefromImage(bm, x, y + 16, y + 23);
                    bytes.Add(new byte[] {b1, b2, b3});
                }
                // pos ends at the last column holding any dark dot; with no dark column it stays
                // 0, so one blank column is kept. For 550 columns whose last dark one is 300, 301
                // columns remain.
                int pos=0;
                for(int i=0;i<bytes.Count;i++)
                {
                    byte[] b=(byte [])bytes[i];
                    bool hasDarkDot=false;
                    for(int j=0;j<b.Length && !hasDarkDot;j++)
                        if (b[j]>0)
                            hasDarkDot=true;
                    if (hasDarkDot)
                        pos=i;
                }
                bytes.RemoveRange(pos+1,bytes.Count-pos-1);
                lines.Add(bytes);
            }

            return lines;
        }

        /// <summary>
        /// Packs up to eight rows of one column into a byte, bottom row y2 in the lowest bit; only
        /// pure black pixels count as dots. With a full group, black pixels at rows y1 and y2 alone
        /// give 0x81.
        /// </summary>
        private byte getBytefromImage(Bitmap bm, int x, int y1, int y2)
        {
            byte b = 0;
            byte mask = 1;
            for (int y = y2; y >= y1 && y < bm.Height; y--)
            {
                Color c = bm.GetPixel(x,y);
                if (c.R <= 0 && c.G <= 0 && c.B <= 0)
                    b += mask;
                mask <<= 1;
            }
            return b;
        }

        /// <summary>
        /// Strips a leading tag name with its equals sign and the closing bracket, then parses what
        /// is left; &lt;align=1&gt; gives 1, and anything unparsable gives 0.
        /// </summary>
        private int GetValueByStr(string str)
        {
            int val = 0;
            try
            {
                string s=System.Text.RegularExpressions.Regex.Replace(str,"(<\\s*[a-zA-Z]*=)|>","");
                val=Int32.Parse(s);
            }
            catch{}

            return val;
        }

        /// <summary>
        /// Draws each text line onto a large scratch bitmap while tracking the running height, then
        /// copies the used part onto a white bitmap 550 wide and that height plus 10.
        /// </summary>
        public Bitmap CreateBitMap(string txt)
        {
            Bitmap bgImg = new Bitmap(1000, 2000);
            Graphics gBmp = Graphics.FromImage(bgImg);
            gBmp.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            gBmp.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

            int imgHeight = 1;
            System.Windows.Forms.HorizontalAlignment align = System.Windows.Forms.HorizontalAlignment.Left;
            Boolean bold = false;
            int Standart = 10;
            int fSize = Standart;

            float width = 550.0f;

            Font fBitmap = new Font("Lucida Console", fSize, FontStyle.Bold, GraphicsUnit.Point);

            int stringWidth = 60;

            // Lines beginning with < are tags that change state for the lines after them; all
            // other lines are drawn.
            foreach (string line in Interfaces.Utils.GetStringsByPattern(txt, stringWidth))
            {
                if (line.StartsWith("<"))
                {
                    if (line.ToLower().StartsWith("<align"))
                    {
                        try
                        {
                            // 0, 1 and 2 select left, centre and right; other values keep the
                            // current alignment.
                            switch (GetValueByStr(line))
                            {
                                case 0:
                                    align = System.Windows.Forms.HorizontalAlignment.Left;
                                    break;
                                case 1:
                                    align = System.Windows.Forms.HorizontalAlignment.Center;
                                    break;
                                case 2:
                                    align = System.Windows.Forms.HorizontalAlignment.Right;
                                    break;
                            }
                        }
                        catch{}
                    }
                    if (line.ToLower().StartsWith("<bold"))
                    {
                        try
                        {
                            // Only value 1 turns bold on; any other value turns it off.
                            bold = (GetValueByStr(line) == 1);
                        }
                        catch{}
                    }
                    if (line.ToLower().StartsWith("<fontsize"))
                    {
                        try
                        {
                            // Value 0 restores the 10-point standard size; any other value selects
                            // 16 points.
                            fSize = (GetValueByStr(line) == 0) ? Standart : (Standart+6);
                        }
                        catch{}
                    }
                }
                else
                {
                    if (line == null || line == "")
                        continue;
                    int left = 1;
                    FontStyle fs = FontStyle.Regular;
                    if (bold)
                        fs = FontStyle.Bold;
                    // The font is rebuilt for each line from the current size and bold state,
                    // after disposing the previous one.
                    fBitmap.Dispose();
                    fBitmap = new Font("Lucida Console", fSize, fs, GraphicsUnit.Point, 0xcc);
		
                    SizeF size = gBmp.MeasureString(line, fBitmap);
                    StringFormat sformat = new StringFormat();
                    switch (align)
                    {
                        case System.Windows.Forms.HorizontalAlignment.Left:
                            sformat.Alignment = StringAlignment.Near;
                            sformat.LineAlignment = StringAlignment.Near;
                            break;
                        case System.Windows.Forms.HorizontalAlignment.Center:
                            sformat.Alignment = StringAlignment.Center;
                            sformat.LineAlignment = StringAlignment.Center;
                            break;
                        case System.Windows.Forms.HorizontalAlignment.Right:
                            sformat.Alignment = StringAlignment.Far;
                            sformat.LineAlignment = StringAlignment.Far;
                            break;
                    }
                    // Each line is drawn in a box 550 wide starting at the running height, one
                    // pixel from the left edge.
                    RectangleF rec = new RectangleF(new PointF(left, imgHeight), new SizeF(width, size.Height));

                    gBmp.DrawString(line, fBitmap, Brushes.Black, rec, sformat);
                    // The measured height is truncated to whole pixels before it is added.
                    imgHeight += (int)size.Height;
                }
            }

            Bitmap monoBm= new Bitmap((int)width, imgHeight + 10);

            Graphics gr=Graphics.FromImage(monoBm);
            // A new bitmap starts transparent, so filling white first turns every undrawn pixel
            // white and leaves only the black text for getBytefromImage to pick up.
            gr.FillRectangle(Brushes.White,0,0,monoBm.Width,monoBm.Height);
            // Drawn at the origin, so anything past 550 across or below the final height is cut
            // off.
            gr.DrawImage(bgImg,0,0);
            gr.Dispose();
            fBitmap.Dispose();
            gBmp.Dispose();
            bgImg.Dispose();

            return monoBm;
        }

        public override string Description(){return "Принтеры STAR (графика)";}
        public override string[] Features(){return new string[]{"не фискальный","графика"};}
        public override string Caption(){return "Принтер STAR (графика)";}

        #endregion

    }
}

/*
 * Adapts the EpsonLikeProvider command set to the SysFuture AV268 printer: alignment is dropped,
 * font and size map to a single mode command, and text is cut into lines of at most 48 characters
 * before the base encoding. Status comes from a one-byte reply decoded by
 * SysFutureAV268PrinterState and mapped to the shared PrinterState. CustomDetect returns true
 * while Detect always returns false.
 */
using System;

using Interfaces;

namespace PrintModule
{
	public class SysFutureAV268Provider : EpsonLikeProvider
	{
         /// <summary>
         /// Overrides the wait after reset with 1200.
         /// </summary>
         public override int TimeoutAfterReset
         {
             get
             {
                 return 1200;
             }
         }

		#region EpsonLikeProvider's members
		public override byte[] Align(byte val)
		{
			// not supported by the printer
			return new byte[0];
		}

		public override byte[] FontSize(byte size)
		{
			// Any nonzero size selects one mode byte and zero selects the other, so only two sizes
			// exist.
			return new byte[]{27,0x21,(byte)(size>0?0x19:0x0)};
		}
		public override byte[] FontSize(byte height, byte width)
		{
			// Width is ignored; only the height picks the mode.
			return FontSize(height);
		}

		public override byte[] Font(byte val)
		{
            // The font number is treated as a size, so any nonzero font gives the larger mode.
            return FontSize(val);
		}

		public override byte[] Cut()
		{
			return new byte[]{27,0x69};
		}

        public override byte[] StartPrint()
        {
            return new byte[0];
        }
        public override byte[] Reset()
        {
            return new byte[] {27,0x40};
              
        }

        public override bool CanStateEnquiry
        {
            get
            {
                return true;
            }
        }

        public override byte[] StrToBytes(string s)
        {
            string ss="";
            // Line breaks are normalised to LF before splitting; each line is then chunked to 48
            // characters and rejoined with Environment.NewLine, so a 100-character line becomes
            // 48, 48 and 4 characters, and an empty line stays empty.
            s=s.Replace("\r\n","\n");
            string[] lines=s.Split('\n');
            for(int i=0;i<lines.Length;i++)
            {
                ss+=(i>0?Environment.NewLine:"")+splitBy48(lines[i]);
             }
             return base.StrToBytes(ss);
        }

        private string splitBy48(string s)
        {
            string ss="";
            for(int i=0;i<s.Length;i+=48)
            {
                ss+=(ss!=""?Environment.NewLine:"")+s.Substring(i,Math.Min(s.Length-i,48));
            }
            return ss;
        }

		public override byte[] PrinterState()
		{
			return new byte[]{27, 0x76};
		}

		public override int StateBytesLength{get{return 1;}}

		public override PrinterState ParseStateBytes(byte[] bytes)
		{
			SysFutureAV268PrinterState ps=SysFutureAV268PrinterState.Parse(bytes);
			PrinterState p=new PrinterState();
			p.CanPrint=ps.AllOk? CanPrintEnum.PRINT_OK:CanPrintEnum.PRINT_FAIL;
			// Only paper end sets PaperOut; this one-byte reply has no near-end bit.
			p.PaperOut=ps.PaperEndError;
			p.Details=ps.ToString();
			return p;

		}

		public override bool CustomDetect(){return true;}
		public override bool Detect(PrintPortSettings pps){return false;}

		#endregion
	}

	public class SysFutureAV268PrinterState
	{
		public bool HeadOverheat=false;
		public bool PaperEndError=false;
		public bool HeadDoorOpened=false;
		public bool DeviceMailfunction=false;
		public bool DataError=false;

		public bool AllOk
		{
			get
			{
				// Any one of the five flags makes the printer not ready.
				return !HeadOverheat && !PaperEndError && !HeadDoorOpened && !DeviceMailfunction && !DataError;
			}
		}

		public static SysFutureAV268PrinterState Parse(byte [] bytes)
		{
			SysFutureAV268PrinterState p=new SysFutureAV268PrinterState();
			
			// Too long, empty or missing replies set DataError, which AllOk treats as not ready.
			if (bytes==null || bytes.Length!=1)
				p.DataError=true;
			else
			{
				p.HeadOverheat=(bytes[0] &2)>0; // Heat head over/under temperature(0x02)
				p.PaperEndError=(bytes[0]&4)>0; // out of paper (0x04)
				p.HeadDoorOpened=(bytes[0]&8)>0; // Closure lever of heat head open(0x08)
				p.DeviceMailfunction=(bytes[0]&32)>0; // mechanical failure(0x20)
				p.DataError=(bytes[0]&64)>0; // Data receiving/transmitting error(0x40)
			}
			return p;
		}

		public override string ToString()
		{
			string s="";
			if (HeadOverheat)
				s+="Перегрев/переохлаждение термопечатающей головки"+Environment.NewLine;
			if (PaperEndError)
				s+="Закончилась бумага"+Environment.NewLine;
			if (HeadDoorOpened)
				s+="Открыта дверца термоголовки"+Environment.NewLine;
			if(DeviceMailfunction)
				s+="Системная ошибка принтера"+Environment.NewLine;
			if (DataError)
				s+="Ошибка приёма-передачи данных принтера"+Environment.NewLine;
			return s;
		}

	}
}

/*
 * Builds byte command sequences for Epson-style receipt printers that are used without status
 * queries. State requests, reset and state parsing all return empty results, and detection
 * succeeds without touching the port. The constructor reads the PrinterLFBeforeCut app setting
 * once, and Cut passes it to the base class FEED, which emits that many line-feed/carriage-return
 * pairs before the cut command. StartPrint builds its preamble from this class's own Align and
 * Font, so changing either of those also changes the start sequence. Text is encoded in code page
 * 866.
 */
using System.Collections;
using System.Collections.Specialized;
using Interfaces;
using System.Configuration;
using RS232;
using System.IO;

namespace PrintModule
{
	public class EpsonLikeProvider:PrinterCmdProvider
	{
		/// <summary>
		/// Number of line feeds Cut sends before cutting; the constructor sets it, using 8 when the
		/// setting is missing or empty.
		/// </summary>
		private int LFBeforeCut=0;
		public override string Description()
		{
			return "Принтеры Epson";
		}

		public override string[] Features()
		{
			return new string[]{"не фискальный"};
		}

		public override bool CanStateEnquiry
		{
			get
			{
				return false;
			}
		}
		public override int TimeoutAfterReset
		{
			get
			{
				return 0;
			}
		}
		public override int StateBytesLength
		{
			get
			{
				return 0;
			}
		}
		public override Interfaces.PrintPortSettings ParseHardwareProps(System.Collections.Specialized.NameValueCollection props, out bool IsDriver)
		{
			IsDriver=false;
			// Defaults are port 5, 19200 baud, no parity, one stop bit and 8 data bits. Each key
			// is parsed separately, and an empty catch swallows a missing or non-numeric value, so
			// that field keeps its default. The parity and stop-bit integers are cast to the enums
			// without range checks.
			Interfaces.PrintPortSettings pps=new Interfaces.PrintPortSettings(5,19200,RS232.Rs232.DataParity.dpNone,RS232.Rs232.DataStopBit.sbOneStopBit,8);
			try{pps.BaudRate=int.Parse(props["BaudRate"]);}catch{};
			try{pps.DataBit=int.Parse(props["DataBit"]);}catch{};
			try{pps.Parity=(RS232.Rs232.DataParity)int.Parse(props["Parity"]);}catch{};
			// The literal value Driver means printing through a driver: Port becomes 100 and
			// IsDriver is set.
			if(props["Port"]=="Driver")
			{
				pps.Port=100; //Порт="через драйвер"
				IsDriver=true;
			}
			else
			{
				try{pps.Port=int.Parse(props["Port"]);}catch{};
			}
			try{pps.StopBit=(RS232.Rs232.DataStopBit)int.Parse(props["StopBit"]);}catch{};
			return pps;
		}
		public override byte[] Reset()
		{
			return new byte[0];
		}
		public override byte[] PrinterState()
		{
			return new byte[0];
		}
		public override PrinterState ParseStateBytes(byte[] bytes)
		{
			return new PrinterState();
		
		}
		public override byte[] StartPrint()
		{
			MemoryStream m=new MemoryStream();
			m.Write(new byte[3]{0x1b,0x74,0x11},0,3);
			m.Write(new byte[3]{0x1b,0x33,25},0,3);		
			// Align(0) and Font(1) come from the overrides below, so the preamble ends with the
			// left-alignment and font-select commands.
			byte[] align=Align(0);
			m.Write(align,0,align.Length);
			m.Write(new byte[3]{0x1d,0x21,0x00},0,3);	
			byte[] font=Font(1);
			m.Write(font,0,font.Length);
			m.Flush();
			m.Close();
			return m.ToArray();
		}

		protected string m_sEpsonCaption="EPSON Like Provider";


		public EpsonLikeProvider()
		{
			// int.Parse is not guarded here, so a non-numeric setting makes construction throw.
			string sLFBeforeCut=System.Configuration.ConfigurationSettings.AppSettings["PrinterLFBeforeCut"];
			if(sLFBeforeCut!=""&&sLFBeforeCut!=null)
				LFBeforeCut=int.Parse(sLFBeforeCut);
			else LFBeforeCut=8;
		}



		/// <summary>
		/// With LFBeforeCut at 8 the result is 8 LF/CR pairs (16 bytes) followed by ESC 'm', 18
		/// bytes in all.
		/// </summary>
		public override byte[] Cut()
		{
			MemoryStream m=new MemoryStream();
			byte[] feed=FEED(LFBeforeCut);
			m.Write(feed,0,feed.Length);
			m.WriteByte((byte)PrintCodes.ESC);
			m.WriteByte((byte)'m');
			m.Flush();
			m.Close();
			return m.ToArray();
		}

		public override byte[] StrToBytes(string s)
		{
			if(s==null)s="";
			//866 - DOS-кодировка
			return System.Text.Encoding.GetEncoding(866).GetBytes(s);
				
		}
		public override string BytesToStr(byte[] bytes) 
		{
			return System.Text.Encoding.GetEncoding(866).GetString(bytes);
		}
		public override byte[] FontSize(byte size)
		{
			return FontSize(size,size);
		}
		public override byte[] FontSize(byte height,byte width)
		{
			return new byte[]{(byte)PrintCodes.GS,(byte)PrintCodes.EXCLAMATION,height};
		}
		public override byte[] Align(byte val)
		{
			return new byte[]{(byte)PrintCodes.ESC,(byte)'a',val};
		}
		public override byte[] Font(byte val)
		{
			return 		new byte[]{(byte)PrintCodes.ESC,(byte)'M',val};
		}


		public override bool ExactDetect()
		{
			return false;
		}
		/// <summary>
		/// Returns true for any settings without probing the port; it only updates the caption to
		/// show the baud rate, and Caption returns that afterwards.
		/// </summary>
		public override bool Detect(PrintPortSettings pps)
		{
			this.m_sEpsonCaption="EPSON Like Provider (Cкорость: "+pps.BaudRate.ToString()+")";
			return true;
		}
		public override bool DetectDriver(string sPrinterName)
		{
			this.m_sEpsonCaption="EPSON Like Provider (через драйвер принтера "+sPrinterName+")";
			return true;
		}

		public override string Caption()
		{
			return m_sEpsonCaption;
		}

		/// <summary>
		/// Offers two candidate speeds, 9600 and 19200, both 8N1 on the given port.
		/// </summary>
		public override PrintPortSettings[] GetPortSettings(int Port)
		{
			ArrayList ar_pps=new ArrayList();
			ar_pps.Add(new PrintPortSettings(Port,9600,RS232.Rs232.DataParity.dpNone,RS232.Rs232.DataStopBit.sbOneStopBit,8));
			ar_pps.Add(new PrintPortSettings(Port,19200,RS232.Rs232.DataParity.dpNone,RS232.Rs232.DataStopBit.sbOneStopBit,8));
			return (PrintPortSettings[])ar_pps.ToArray(typeof(PrintPortSettings));
		}
		public override bool CustomDetect()
		{
			return true;
		}




	}
}

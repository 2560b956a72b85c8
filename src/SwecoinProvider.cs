/*
 * Drives Swecoin serial receipt printers and defines the two-byte status format they answer with.
 * PrinterState builds the status request, the caller reads StateBytesLength (2) bytes, and
 * ParseStateBytes converts them through SwecoinPrinterState into the shared PrinterState. Detect
 * asks the device for its identification string, which also becomes the Caption, and accepts the
 * port only if that string contains swecoin. StarProvider derives from this class, so Star
 * printers also use its ParseHardwareProps, Font and ExactDetect.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Interfaces;
using RS232;
using System.IO;

namespace PrintModule
{
	public class SwecoinPrinterState
	{
		public bool b1StatusCodeAvailable=false;
		public bool b2PrintDataExists=false;
		public bool b3PowerHasBeenOFF=false;
		public bool b4RFU=false;
		public bool b5ErrorBlackmark=false;
		public bool b6PaperAtWastebin=false;
		public bool b7RFU=false;
		public bool b8BufferOverflow=false;
		public bool b9WastebinMounted=false;
		public bool b10WeekendSensor=false;
		public bool b11PrintheadLifted=false;
		public bool b12CutterStuck=false;
		public bool b13PaperAtPresenter=false;
		public bool b14RFU =false;
		public bool b15PaperNearEnd=false;
		public bool b16OutOfPaper=false;

		/// <summary>
		/// BitArray numbers bits from the least significant bit of bytes[0], so b1 to b8 read byte
		/// 0 from its top bit down, and b9 to b16 do the same for byte 1. For example, bytes
		/// {0x80,0x01} set only b1StatusCodeAvailable and b16OutOfPaper. Fewer than two bytes make
		/// the indexer throw, and a null array fails in the BitArray constructor.
		/// </summary>
		public static SwecoinPrinterState Parse(byte[] bytes)
		{
			SwecoinPrinterState psp=new SwecoinPrinterState();
			BitArray bits=new BitArray(bytes);
			psp.b1StatusCodeAvailable=bits[1*8-1];
			psp.b2PrintDataExists=bits[1*8-2];
			psp.b3PowerHasBeenOFF=bits[1*8-3];
			psp.b4RFU=bits[1*8-4];
			psp.b5ErrorBlackmark=bits[1*8-5];
			psp.b6PaperAtWastebin=bits[1*8-6];
			psp.b7RFU=bits[1*8-7];
			psp.b8BufferOverflow=bits[1*8-8];
			psp.b9WastebinMounted=bits[2*8-1];
			psp.b10WeekendSensor=bits[2*8-2];
			psp.b11PrintheadLifted=bits[2*8-3];
			psp.b12CutterStuck=bits[2*8-4];
			psp.b13PaperAtPresenter=bits[2*8-5];
			psp.b14RFU =bits[2*8-6];
			psp.b15PaperNearEnd=bits[2*8-7];
			psp.b16OutOfPaper=bits[2*8-8];
			
			return psp;

		}

		/// <summary>
		/// b1, b9 and the reserved flags add no text; the result is empty when none of the reported
		/// flags is set.
		/// </summary>
		public override string ToString()
		{
			string s="";
			s+=b2PrintDataExists?"Есть данные в принтере. ":"";
			s+=b3PowerHasBeenOFF?"Питание отключено. ":"";
			s+=b5ErrorBlackmark?"Черная метка не найдена. ":"";
			s+=b6PaperAtWastebin?"Бумага перед презентером (застряла?). ":"";
			s+=b8BufferOverflow?"Переполнение буфера. ":"";
			s+=b10WeekendSensor?"Сработка датчика выходного дня. ":"";
			s+=b11PrintheadLifted?"Печатающая головка в поднятом положении. ":"";
			s+=b12CutterStuck?"Нож застрял. ":"";
			s+=b13PaperAtPresenter?"Бумага в презентере (застряла?). ":"";
			s+=b15PaperNearEnd?PrinterCmdProvider.CONSTERRPAPERNEAROUT:"";
			s+=b16OutOfPaper?PrinterCmdProvider.CONSTERRPAPEROUT:"";
			return s;
		}
		
		
	}
	
	public class SwecoinProvider:PrinterCmdProvider
	{

		/// <summary>
		/// Detect fills this with the device's identification string, even when detection then
		/// fails; Caption returns it.
		/// </summary>
		string m_sDeviceID="";
		public override bool CanStateEnquiry
		{
			get
			{
				return true;
			}
		}
		public override int TimeoutAfterReset
		{
			get
			{
				return 1500;
			}
		}
		public override int StateBytesLength
		{
			get
			{
				return 2;
			}
		}
		public override Interfaces.PrintPortSettings ParseHardwareProps(System.Collections.Specialized.NameValueCollection props, out bool IsDriver)
		{
			IsDriver=false;
			// Unlike in EpsonLikeProvider, the starting values come from the parameterless
			// constructor. An empty catch skips each key that is missing or non-numeric, and
			// Driver maps to port 100 with IsDriver set.
			Interfaces.PrintPortSettings pps=new Interfaces.PrintPortSettings();
			try{pps.BaudRate=int.Parse(props["BaudRate"]);}catch{};
			try{pps.DataBit=int.Parse(props["DataBit"]);}catch{};
			try{pps.Parity=(RS232.Rs232.DataParity)int.Parse(props["Parity"]);}catch{};
			if(props["Port"]=="Driver")
			{
				IsDriver=true;
				pps.Port=100; //Порт="через драйвер"
			}
			else
			{
				try{pps.Port=int.Parse(props["Port"]);}catch{};
			}
			try{pps.StopBit=(RS232.Rs232.DataStopBit)int.Parse(props["StopBit"]);}catch{};
			return pps;
		}


		public override string Description()
		{
			return "Принтеры Swecoin";
		}

		public override string[] Features()
		{
			return new string[]{"не фискальный"};
		}
		public override byte[] Reset()
		{
			
			//esc ? - сброс внутренних флагов состояния
			MemoryStream m=new MemoryStream();
			m.WriteByte((byte)0x1b);
			m.WriteByte((byte)0x3f);
			m.Flush();
			m.Close();
			return m.ToArray();
		}
		public override byte[] PrinterState()
		{
			return new byte[3]{0x1B,0x05,0x06};
		}
		public override PrinterState ParseStateBytes(byte[] bytes)
		{
			PrinterState psp=new PrinterState();
			SwecoinPrinterState ssp=SwecoinPrinterState.Parse(bytes);
			// Only b1 decides CanPrint: a set b1 gives PRINT_FAIL, while paper flags on their own
			// leave PRINT_OK and set PaperOut instead.
			psp.CanPrint=ssp.b1StatusCodeAvailable?CanPrintEnum.PRINT_FAIL:CanPrintEnum.PRINT_OK;
			psp.PaperOut=ssp.b15PaperNearEnd||ssp.b16OutOfPaper;
			psp.Details=ssp.ToString();
			return psp;
		}
		/// <summary>
		/// Four 5-byte commands, each 1B 26 50 followed by two parameter bytes, written in the
		/// order shown.
		/// </summary>
		public override byte[] StartPrint()
		{
			MemoryStream m=new MemoryStream();
			//Step 0
			m.WriteByte((byte)0x1B);
			m.WriteByte((byte)0x26);
			m.WriteByte((byte)0x50);
			m.WriteByte((byte)0x07);
			m.WriteByte((byte)0x0F);
			//Step 1		
			m.WriteByte((byte)0x1B);
			m.WriteByte((byte)0x26);
			m.WriteByte((byte)0x50);
			m.WriteByte((byte)0x08);
			m.WriteByte((byte)0x13);
			//Step 2	
			m.WriteByte((byte)0x1B);
			m.WriteByte((byte)0x26);
			m.WriteByte((byte)0x50);
			m.WriteByte((byte)0x2F);
			m.WriteByte((byte)0x00);
			//Step 3
			m.WriteByte((byte)0x1B);
			m.WriteByte((byte)0x26);
			m.WriteByte((byte)0x50);
			m.WriteByte((byte)0x2D);
			m.WriteByte((byte)0x66);//f

			m.Flush();
			m.Close();
			return m.ToArray();
		}
		public override byte[] Cut()
		{
			//1E hex (30 dec)
			MemoryStream m=new MemoryStream();
			m.WriteByte((byte)0x1E);
			m.Flush();
			m.Close();
			return m.ToArray();
		}
		public override byte[] StrToBytes(string s)
		{
			if(s==null)s="";
			// Encoding.Default depends on the machine's settings, unlike the fixed code page 866
			// used by StarProvider and EpsonLikeProvider.
			return System.Text.Encoding.Default.GetBytes(s);
		}

		public override string BytesToStr(byte[] bytes) 
		{
			return System.Text.Encoding.Default.GetString(bytes);
		}
		public override byte[] FontSize(byte size)
		{
			return FontSize(size,size);
		}
		public override byte[] FontSize(byte height,byte width)
		{
			// Any non-zero size becomes 1, so FontSize(20) and Font(3) both give 1B 'h' 01 1B 'w'
			// 01, and 0 gives 00 for both.
			height=(byte)(height>0?1:0);
			width=(byte)(width>0?1:0);
			return new byte[]{0x1B,(byte)'h',height,0x1B,(byte)'w',width};
		}
		public override byte[] Align(byte val)
		{
			return new byte[]{0x1B,(byte)'N',val};
		}
		public override byte[] Font(byte val)
		{
			return FontSize(val,val);
		}

		public override bool CustomDetect()
		{
			return true;
		}

		public override bool Detect(PrintPortSettings pps)
		{
			Rs232 rs2=null;
			try
			{
				rs2=new Rs232();
				rs2.Open(pps.Port,pps.BaudRate,pps.DataBit,pps.Parity,pps.StopBit,512);
				rs2.Write(new byte[]{27,5,(byte)'c'});
				System.Threading.Thread.Sleep(200);
				rs2.Read(2);
				if(rs2.InputStream==null||rs2.InputStream.Length!=2) return false;
				// The first two reply bytes are a big-endian length that counts themselves:
				// 0x00,0x0C gives 12, so 10 more bytes are read one at a time. Each byte is cast
				// directly to a char, without an Encoding.
				int nCount=rs2.InputStream[0]*256+rs2.InputStream[1];
				string sDeviceName="";
				for(int i=0;i<nCount-2;i++)
				{
					rs2.Read(1);
					sDeviceName+=(char)rs2.InputStream[0];
				}
				m_sDeviceID=sDeviceName;
				//проверяем что после ответа ничего нет
				try
				{
					// Read is expected to throw when nothing follows. The name is checked,
					// case-insensitively, only inside that catch, so a trailing byte makes
					// detection fail.
					rs2.Read(1);
				}
				catch
				{
					if(this.m_sDeviceID.ToLower().IndexOf("swecoin")!=-1)
					{
							return true;
					}
				}
				return false;
			}
			catch(Exception)
			{
				return false;
			}
			finally
			{
				// The port is closed on every path, including the early returns.
				if(rs2!=null)rs2.Close();
			}
		}

		public override bool ExactDetect()
		{
			return true;
		}

		/// <summary>
		/// Only 9600 baud, 8N1, is tried.
		/// </summary>
		public override PrintPortSettings[] GetPortSettings(int Port)
		{
			ArrayList ar_pps=new ArrayList();
			ar_pps.Add(new PrintPortSettings(Port,9600,RS232.Rs232.DataParity.dpNone,RS232.Rs232.DataStopBit.sbOneStopBit,8));
			return (PrintPortSettings[])ar_pps.ToArray(typeof(PrintPortSettings));
		}
	

		public override string Caption()
		{
			return this.m_sDeviceID;
		}


	}
}

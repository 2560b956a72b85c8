/*
 * Drives Star serial receipt printers on top of the Swecoin provider, reusing its port-property
 * parsing but replacing most of the command set. Status works as a round trip: PrinterState builds
 * the request, the caller reads StateBytesLength (9) reply bytes, and ParseStateBytes decodes them
 * through StarPrinterState into the shared PrinterState. Detect reuses the same request. It checks
 * that the reply parses without the Error flag and that nothing follows it, then sends a one-byte
 * query whose single reply byte must have bit 0x10 clear. Text is encoded in code page 866.
 */
using System;
using System.Collections;
using Interfaces;
using System.Configuration;
using RS232;
using System.IO;

namespace PrintModule
{
	/// <summary>
	/// Flags decoded from a 9-byte Star status reply. When the reply is missing, short or fails the
	/// bit checks, Parse sets Error instead of throwing.
	/// </summary>
	public class StarPrinterState
	{
		public bool PrezenterPaperJamError=false;
		public bool PaperEndError=false;
		public bool PaperNearEnd=false;
		public bool BINDINGMEDIAError=false;
		public bool MechanicalError=false;
		public bool StoppedByHighHeadTemperature=false;
		public bool AutoCutterError=false;
		public bool CoverOpen=false;
		public bool OffLineStatus=false;
		public bool Error=false;
		/// <summary>
		/// PaperNearEnd is not part of this test, so near-end paper alone still leaves the printer
		/// ready.
		/// </summary>
		public bool AllOK
		{
			get
			{	
				return !Error&&
					!PrezenterPaperJamError&&
					!PaperEndError&&
					!BINDINGMEDIAError&&
					!MechanicalError&&
					!StoppedByHighHeadTemperature&&
					!CoverOpen&&
					!OffLineStatus;}
		}
		
		/// <summary>
		/// Bytes 2 to 5 are read only after the header checks pass. A reply must have at least 9
		/// bytes, and any extra bytes are ignored. For example, bytes[5]=0x0C sets both
		/// PaperNearEnd and PaperEndError.
		/// </summary>
		public static StarPrinterState Parse(byte[] bytes)
		{
			StarPrinterState ss=new StarPrinterState();
			// Byte 0 must have bit 0x01 set and bytes 1-3 must have it clear, and bit 0x10 must be
			// clear in all four, otherwise the reply is treated as garbage.
			if(
				bytes==null||
				bytes.Length<9||
				    ((bytes[0]&0x01)==0x00)|| //garbage check
					((bytes[0]&0x10)==0x10)|| //always zero
					((bytes[1]&0x01)==0x01)|| //garbage check
					((bytes[1]&0x10)==0x10)|| //always zero
					((bytes[2]&0x01)==0x01)|| //garbage check
					((bytes[2]&0x10)==0x10)|| //always zero
					((bytes[3]&0x01)==0x01)|| //garbage check
					((bytes[3]&0x10)==0x10)   //always zero
				)
				ss.Error=true;
			
			else
			{
				try
				{
					ss.PaperNearEnd=(bytes[5]&0x04)>0;
					ss.PaperEndError=(bytes[5]&0x08)>0;
					ss.PrezenterPaperJamError=(bytes[4]&0x04)>0;
					ss.MechanicalError=(bytes[3]&0x04)>0;
					ss.StoppedByHighHeadTemperature=(bytes[3]&0x40)>0;
					ss.AutoCutterError=(bytes[3]&0x08)>0;
					ss.CoverOpen=(bytes[2]&0x20)>0;
					ss.OffLineStatus=(bytes[2]&0x08)>0;				
				}
				catch
				{
					ss.Error=true;
				}

			}
			return ss;
		}
		
		/// <summary>
		/// Joins one message per set flag in a fixed order, each ending with a space; when no flag
		/// is set the result is an empty string.
		/// </summary>
		public override string ToString()
		{
			string s="";
			if(BINDINGMEDIAError)s+="Ошибка при соединении с принтером. ";
			if(PrezenterPaperJamError)s+="Замяло бумагу в презентере. ";
			if(PaperEndError)s+=PrinterCmdProvider.CONSTERRPAPEROUT;
			if(CoverOpen)s+="Открыта крышка презентера. ";
			if(StoppedByHighHeadTemperature)s+="Остановка из-за слишком высокой температуры печатающей головки. ";
			if(MechanicalError)s+="Механическая ошибка. ";
			if(AutoCutterError)s+="Ошибка обрезчика. ";
			if(PaperNearEnd)s+=PrinterCmdProvider.CONSTERRPAPERNEAROUT;
			if(OffLineStatus)s+="off-line. ";
			if(Error)s+="Непонятная ошибка. ";		
			return s;
		}
	}

	
	/// <summary>
	/// ParseHardwareProps, Font and ExactDetect are inherited from SwecoinProvider. That Font calls
	/// the FontSize override below, so Font(20) yields 1B 69 02 02.
	/// </summary>
	public class StarProvider:SwecoinProvider
	{
		/// <summary>
		/// Line feeds before the cut, from the PrinterLFBeforeCut setting; the default here is 5.
		/// </summary>
		private int LFBeforeCut=0;
		public override string Description()
		{
			return "Принтеры Star";
		}

		public override string[] Features()
		{
			return new string[]{"не фискальный"};
		}
		public override bool CanStateEnquiry
		{
			get
			{
				return true;
			}
		}
		public override int MaxSymbolInLine()
		{
			return 48;
		}
		/// <summary>
		/// Set to 3000, twice the Swecoin value of 1500.
		/// </summary>
		public override int TimeoutAfterReset
		{
			get
			{
				return 3000;
			}
		}

		/// <summary>
		/// int.Parse is not guarded, so a non-numeric PrinterLFBeforeCut makes construction throw.
		/// This constructor also runs before Star100Provider's guarded one.
		/// </summary>
		public StarProvider()
		{
			string sLFBeforeCut=System.Configuration.ConfigurationSettings.AppSettings["PrinterLFBeforeCut"];
			if(sLFBeforeCut!=""&&sLFBeforeCut!=null)
				LFBeforeCut=int.Parse(sLFBeforeCut);
			else LFBeforeCut=5;
		}
		/// <summary>
		/// Writes fixed command blocks into one buffer, in the order they appear; callers pair the
		/// result with TimeoutAfterReset.
		/// </summary>
		public override byte[] Reset()
		{
			
			MemoryStream m=new MemoryStream();
			byte[] bytes=new byte[]{0x1B,0x1D,0x23,0x2D,0x34,0x30,0x30,0x30,0x37,0x0A,0x00,
								   0x1B,0x1D,0x23,0x2B,0x34,0x30,0x30,0x30,0x32,0x0A,0x00,
								   0x1B,0x1D,0x23,0x2D,0x36,0x30,0x30,0x30,0x66,0x0A,0x00,
								   0x1B,0x1D,0x23,0x2B,0x36,0x30,0x30,0x30,0x30,0x0A,0x00,
								   0x1B,0x1D,0x23,0x2D,0x35,0x30,0x30,0x46,0x46,0x0A,0x00,
								   0x1B,0x1D,0x23,0x2B,0x35,0x30,0x30,0x31,0x34,0x0A,0x00};
			m.Write(bytes,0,bytes.Length);
			bytes=new byte[]{0x1B,0x1D,0x23,0x2D,0x41,0x30,0x31,0x30,0x30,0x0A,0x00,
									  0x1B,0x1D,0x23,0x2D,0x41,0x30,0x32,0x30,0x30,0x0A,0x00,
									  0x1B,0x1D,0x23,0x2D,0x41,0x30,0x34,0x30,0x30,0x0A,0x00};
			m.Write(bytes,0,bytes.Length);
			bytes=new byte[]{0x1B,0x1D,0x23,0x2D,0x37,0x31,0x30,0x30,0x30,0x0A,0x00};
			m.Write(bytes,0,bytes.Length);
			bytes=new byte[]{0x1B,0x1D,0x23,0x2D,0x32,0x30,0x30,0x33,0x30,0x0A,0x00,
						    0x1B,0x1D,0x23,0x2D,0x32,0x30,0x30,0x30,0x37,0x0A,0x00,
						    0x1B,0x1D,0x23,0x2B,0x32,0x30,0x30,0x30,0x33,0x0A,0x00
						};
			m.Write(bytes,0,bytes.Length);
			bytes=new byte[]{0x1B,0x1D,0x23,0x57,0x30,0x30,0x30,0x30,0x30,0x0A,0x00};
			m.Write(bytes,0,bytes.Length);
			m.Flush();
			m.Close();
			return m.ToArray();
		}
		/// <summary>
		/// FEED here is the PrinterCmdProvider version, so with the default of 5 this emits 10
		/// LF/CR bytes, then ESC 'd' '0', LF and a zero byte.
		/// </summary>
		public override byte[] Cut()
		{
			MemoryStream m=new MemoryStream();
			byte[] feed=this.FEED(LFBeforeCut);
			m.Write(feed,0,feed.Length);

			m.WriteByte((byte)PrintCodes.ESC);
			m.WriteByte((byte)'d');
			m.WriteByte((byte)'0');
			m.WriteByte((byte)PrintCodes.LF);
			m.WriteByte((byte)0x00);
			m.Flush();
			m.Close();
			return m.ToArray();
		}

		public override byte[] StartPrint()
		{
			MemoryStream m=new MemoryStream();
			m.Write(new byte[1]{(byte)PrintCodes.CAN},0,1);
			m.Write(new byte[4]{0x1b,0x43,0x0a,0x00},0,4);
			m.Write(new byte[4]{0x1b,0x1d,0x74,0x0a},0,4);
			m.Flush();
			m.Close();
			return m.ToArray();
		}

		/// <summary>
		/// Uses the four-byte form ESC GS 'a' n, unlike the three-byte ESC 'a' n in
		/// EpsonLikeProvider.
		/// </summary>
		public override byte[] Align(byte val)
		{
			return new byte[4]{0x1b,0x1D,(byte)'a',val};

		}
		public override byte[] FontSize(byte size)
		{
			return FontSize(size,size);
		}
		public override byte[] FontSize(byte height,byte width)
		{
			// Callers pass sizes in tens, so 20 gives byte 2; values under 10 become 0.
			height/=10;
			width/=10;
			return new byte[]{0x1B,
								  0x69,
								  height,
								  width};
		}

		public override byte[] StrToBytes(string s)
		{
			if(s==null)s="";
			return System.Text.Encoding.GetEncoding(866).GetBytes(s);
		}

		public override byte[] PrinterState()
		{
			return new byte[3]{27,0x06,0x01};
		}
		public override int StateBytesLength
		{
			get
			{
				return 9;
			}
		}
		/// <summary>
		/// CanPrint is PRINT_OK only when AllOK holds. PaperOut is also set for near-end paper, so
		/// it can be true while printing is still allowed.
		/// </summary>
		public override PrinterState ParseStateBytes(byte[] bytes)
		{
			PrinterState ps1=new PrinterState();
			StarPrinterState ss=StarPrinterState.Parse(bytes);
			ps1.CanPrint=ss.AllOK?CanPrintEnum.PRINT_OK:CanPrintEnum.PRINT_FAIL;
			ps1.PaperOut=ss.PaperNearEnd||ss.PaperEndError;
			ps1.Details=ss.ToString();
			return ps1;
			
		}
		public override string BytesToStr(byte[] bytes)
		{
			return System.Text.Encoding.GetEncoding(866).GetString(bytes);
		}

		public override byte [] DetectBytes()
		{
			return PrinterState();
		}
		public override int DetectBytesLength()
		{
			return this.StateBytesLength;
		}
		public override bool CustomDetect()
		{
			return true;
		}
		
		/// <summary>
		/// The 200 ms sleeps give the printer time to answer before each read. Rs232.Read is
		/// expected to throw when no byte arrives, so the inner try blocks treat that exception as
		/// success; any extra byte after a reply makes detection fail.
		/// </summary>
		public override bool Detect(PrintPortSettings pps)
		{
			Rs232 rs2=null;
			try
			{
				rs2=new Rs232();
				rs2.Open(pps.Port,pps.BaudRate,pps.DataBit,pps.Parity,pps.StopBit,512);
				rs2.Write(this.DetectBytes());
				System.Threading.Thread.Sleep(200);
				rs2.Read(DetectBytesLength());
				// ParseDetectBytes rejects any reply that Parse marks with Error, for example one
				// shorter than 9 bytes.
				if(!ParseDetectBytes(rs2.InputStream))return false;

				//вначале проверяем что данных больше нет
				bool bEx1=false;
				try
				{
					rs2.Read(1);
				}
				catch
				{
					bEx1=true;
				}
				if(!bEx1)return false;
				//теперь смотрим какая бумага у нас
				System.Threading.Thread.Sleep(200);
				rs2.Write(new byte[]{0x05});
				System.Threading.Thread.Sleep(200);
				rs2.Read(1);
				if(rs2.InputStream!=null&&rs2.InputStream.Length==1)
				{
					byte b=rs2.InputStream[0];
					// Succeeds only if bit 0x10 of this single reply byte is clear and no further
					// byte follows; a missing or longer reply falls through to false.
					if((b&0x10)==0)
					{						
						//проверим что больше нет данных
						 bEx1=false;
						try
						{
							rs2.Read(1);
						}
						catch
						{
							bEx1=true;
						}
						if(!bEx1)return false;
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
				// Closing in finally releases the port on every path, including the early returns.
				if(rs2!=null)rs2.Close();
			}
		}

		public override bool ParseDetectBytes(byte[] bytes)
		{
			StarPrinterState ss=StarPrinterState.Parse(bytes);
			return !ss.Error;
			
		}

		/// <summary>
		/// Four candidate speeds, from 4800 to 38400 baud, all 8N1.
		/// </summary>
		public override PrintPortSettings[] GetPortSettings(int Port)
		{
			ArrayList ar_pps=new ArrayList();
			ar_pps.Add(new PrintPortSettings(Port,4800,RS232.Rs232.DataParity.dpNone,RS232.Rs232.DataStopBit.sbOneStopBit,8));
			ar_pps.Add(new PrintPortSettings(Port,9600,RS232.Rs232.DataParity.dpNone,RS232.Rs232.DataStopBit.sbOneStopBit,8));
			ar_pps.Add(new PrintPortSettings(Port,19200,RS232.Rs232.DataParity.dpNone,RS232.Rs232.DataStopBit.sbOneStopBit,8));
			ar_pps.Add(new PrintPortSettings(Port,38400,RS232.Rs232.DataParity.dpNone,RS232.Rs232.DataStopBit.sbOneStopBit,8));
			return (PrintPortSettings[])ar_pps.ToArray(typeof(PrintPortSettings));
		}

		public override string Caption()
		{
			return "принтер STAR";
		}	
	}
}

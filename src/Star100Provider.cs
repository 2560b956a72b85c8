/*
 * Adapts the Star provider for the Star TSP100, which is recognized only by printer driver name.
 * Detect always fails on a serial port, while DetectDriver matches the name case-insensitively and
 * stores it as the caption. Reset, Cut and StartPrint replace the Star sequences with shorter
 * ones, and FEED sends a single feed command with the count as its parameter byte.
 */
using System;
using Interfaces;
using System.Configuration;
using RS232;
using System.IO;

namespace PrintModule
{
	public class Star100Provider:StarProvider
	{
		private int LFBeforeCut=0;
		public override string Description()
		{
			return "Принтеры Star100";
		}

		public override string[] Features()
		{
			return new string[]{"не фискальный"};
		}
		public override bool CustomDetect()
		{
			return true;
		}
		public override bool Detect(PrintPortSettings pps)
		{
			return false;
		}
		public override bool ExactDetect()
		{
			return true;
		}
		string m_sCaption="Star TSP100";
		public override string Caption(){return m_sCaption;}
		public override bool DetectDriver(string sPrinterName)
		{
			if(sPrinterName==null)return false;
			else 
			{
				m_sCaption=sPrinterName;
				// The caption is replaced before the match is checked, so even a name that does
				// not match becomes the caption.
				return sPrinterName.ToUpper().IndexOf("STAR TSP100")!=-1;
			}
		}

		public Star100Provider()
		{
			string sLFBeforeCut=System.Configuration.ConfigurationSettings.AppSettings["PrinterLFBeforeCut"];
			try
			{
				if(sLFBeforeCut!=""&&sLFBeforeCut!=null)
					LFBeforeCut=int.Parse(sLFBeforeCut);
				else LFBeforeCut=5;
			}
			catch{};

		}
		public override byte[] Reset()
		{
			MemoryStream m=new MemoryStream();
			byte[] bytes=new byte[1]{(byte)PrintCodes.CAN};
			m.Write(bytes,0,1);
			m.Flush();
			m.Close();
			return m.ToArray();
		}
		public override byte[] FEED(int count)
		{
			// count is truncated to a byte, so values above 255 wrap; FEED(3) gives 1B 61 03.
			return new byte[3]{0x1B,0x61,(byte)count};
		}
		public override byte[] Cut()
		{
			MemoryStream m=new MemoryStream();
			byte[] feed=FEED(3);
			m.Write(feed,0,feed.Length);
			m.Write(new byte[3]{0x1B,0x64,0x31},0,3);
			m.Flush();
			m.Close();
			return m.ToArray();
		}
		public override byte[] StartPrint()
		{
			MemoryStream m=new MemoryStream();
			m.Write(new byte[1]{(byte)PrintCodes.CAN},0,1);				//CancelProcess
			m.Write(new byte[1]{(byte)PrintCodes.RS},0,1);
			m.Write(new byte[4]{0x1b,0x1d,0x74,0x0a},0,4);				// ESC[GS]t[n] - set
			m.Flush();
			m.Close();
			return m.ToArray();
		}
	}
}

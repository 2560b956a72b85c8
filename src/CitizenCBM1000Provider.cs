/*
 * Drives a Citizen CBM 1000 non-fiscal printer by overriding EpsonLikeProvider's command bytes and
 * checks. A status query returns one byte, which CitizenCBM1000PrinterState.Parse turns into paper
 * and link flags, and ParseStateBytes folds into the shared PrinterState. The printer is
 * recognised by its driver name, which is also kept as the caption.
 */
using System;

using Interfaces;

namespace PrintModule
{
	public class CitizenCBM1000Provider : EpsonLikeProvider
	{
		#region EpsonLikeProvider implementation

		public override string Description(){return "Принтер  Citizen CBM 1000";}
		public override string[] Features(){return new string[]{"не фискальный"};}

		public override bool CanStateEnquiry
		{
			get
			{
				return true;
			}
		}

		public override byte[] PrinterState(){return new byte[]{0x1D, 0x72, 0x01};}
		public override int StateBytesLength{get{return 1;}}

		public override byte[] Reset()
		{
			return new byte[]{0x1B, 0x40};
		}

		public override PrinterState ParseStateBytes(byte [] bytes)
		{
			CitizenCBM1000PrinterState ps=CitizenCBM1000PrinterState.Parse(bytes);
			PrinterState p=new PrinterState();
			p.CanPrint=ps.AllOk?CanPrintEnum.PRINT_OK:CanPrintEnum.PRINT_FAIL;
			// PaperOut is set even when paper is only running low, while CanPrint stays OK then; a
			// reply of 0x02 gives AllOk true and PaperOut true.
			p.PaperOut=ps.PaperNearEnd || ps.PaperEndError;
			p.Details=ps.ToString();
			return p;
		}

		public override bool CustomDetect(){return true;}
		public override bool Detect(PrintPortSettings pps){return false;}

		#endregion

		#region SharedPOSPrinterProvider Members

		public override bool ExactDetect()
		{
			return true;
		}

		public override bool DetectDriver(string sPrinterName)
		{
			if(sPrinterName==null)
				return false;
			m_sCaption=sPrinterName;
			// Case-insensitive substring match; the name is stored before the check, so Caption
			// changes even when the match fails.
			return sPrinterName.ToUpper().IndexOf("CBM1000")!=-1;
		}

		public override string Caption()
		{
			return m_sCaption;
		}

		string m_sCaption="CBM 1000";

		#endregion
	}

	public class CitizenCBM1000PrinterState
	{
		/*4 3 2 1
		* 0 0 0 1 Бумага заканчивается
		* 0 0 1 0 Бумага заканчивается
		* 0 1 0 0 Закончилась бумага
		* 0 1 1 0 Закончилась бумага
		*/
		public bool PaperEndError=false;
		public bool PaperNearEnd=false;
		public bool Error=false;

		public bool AllOk
		{
			get
			{
				return !PaperEndError && !Error;
			}
		}

		public static CitizenCBM1000PrinterState Parse(byte [] bytes)
		{
			CitizenCBM1000PrinterState p=new CitizenCBM1000PrinterState();
			
			// A missing or empty reply, or one longer than a byte, counts as a link error.
			if (bytes==null || bytes.Length!=1)
				p.Error=true;
			else
			{
				// Bits 0x01 or 0x02 mean low paper and 0x04 or 0x08 mean paper out; a reply of
				// 0x06 sets both flags, so AllOk is false.
				if((bytes[0]&1)>0 || (bytes[0]&2)>0)
					p.PaperNearEnd=true;
				if((bytes[0]&4)>0 || (bytes[0]&8)>0)
					p.PaperEndError=true;
			}
			return p;
		}

		public override string ToString()
		{
			string s="";
			if (Error)
				s+="Ошибка при соединении с принтером"+Environment.NewLine;
			if (PaperEndError)
				s+="Закончилась бумага"+Environment.NewLine;
			if (PaperNearEnd)
				s+="Бумага заканчивается"+Environment.NewLine;
			return s;
		}
	}
}

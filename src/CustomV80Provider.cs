/*
 * Drives the Custom V80 printer in two forms: CustomV80SProvider talks to it over a serial link,
 * and CustomV80UProvider, derived from it, reaches it through a printer driver or USB. The serial
 * form asks for a six-byte status reply, decodes it with CustomV80PrinterState.Parse and maps the
 * result to the shared PrinterState, and recognises the printer from a one-byte identification
 * reply. The driver form turns status enquiry off and recognises the printer by its driver name
 * instead.
 */
using System;
using System.Collections.Specialized;

using Interfaces;

namespace PrintModule
{
	public class CustomV80SProvider : EpsonLikeProvider
	{
		public override string Description(){return "Принтер Custom V80 SERIAL";}

		public override string[] Features(){return new string[]{"не фискальный"};}

		public override byte[] Reset()
		{
			return new byte[]{0x1B, 0x40};
		}

		public override byte[] Cut()
		{
            return new byte[] { 0x1B, 0x69, 0x1D, 0x65, 0x20, 0x03, 0x14 };
		}

        /// <summary>
        /// Replaces the inherited start prefix; the driver subclass keeps this override unchanged.
        /// </summary>
        public override byte[] StartPrint()
        {
            return new byte[] { 0x1D,0x65,0x02};
        }

		#region EpsonLikeProvider members
		public override bool CanStateEnquiry
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// The reply must be exactly six bytes; any other length makes CustomV80PrinterState.Parse
		/// set DataError, so the printer reads as not ready.
		/// </summary>
		public override int StateBytesLength{get{return 6;}}

        public override byte[] PrinterState()
        {
            return new byte[]{0x10,0x04,0x14};
        }

		public override PrinterState ParseStateBytes(byte[] bytes)
		{
			CustomV80PrinterState ps=CustomV80PrinterState.Parse(bytes);
			PrinterState p=new PrinterState();
			p.CanPrint=ps.AllOk? CanPrintEnum.PRINT_OK:CanPrintEnum.PRINT_FAIL;
			// PaperOut also covers paper running low, which AllOk ignores: a third status byte of
			// 0x04 alone gives CanPrint OK and PaperOut true.
			p.PaperOut=ps.PaperNotPresent || ps.NearPaperEnd;
			p.Details=ps.ToString();
			return p;
		}

		/// <summary>
		/// Returns false here, unlike the driver subclass, which returns true and whose Detect
		/// always reports no printer.
		/// </summary>
		public override bool CustomDetect(){return false;}
        public override byte[] DetectBytes()
        {
            return new byte[]{29, 73, 1};
        }
        public override int DetectBytesLength()
        {
            return 1;
        }
        /// <summary>
        /// Accepts only reply byte 93 or 94 as this model; a missing or empty reply is not it.
        /// </summary>
        public override bool ParseDetectBytes(byte[] bytes)
		{
            if (bytes==null || bytes.Length==0)
                return false;
            return bytes[0]==93 || bytes[0]==94;
        }
		#endregion

		#region SharedPOSPrinterProvider Members

		public override bool ExactDetect()
		{
			return true;
		}

		public override bool DetectDriver(string sPrinterName)
        {
            return false;
        }

		public override string Caption()
		{
			return m_sCaption;
		}

		/// <summary>
		/// Protected so the driver subclass can overwrite it with the matched driver name.
		/// </summary>
		protected string m_sCaption="Custom V80 Serial";


		#endregion
	}

    /* RS232Serial=N */
    /* USB=Y */
	public class CustomV80UProvider : CustomV80SProvider
	{
		public override string Description(){return "Принтер Custom V80 ч-з драйвер или USB";}

		public override string[] Features(){return new string[]{"не фискальный"};}

        /// <summary>
        /// Ignores the supplied properties and always reports a driver connection with a fixed port
        /// number.
        /// </summary>
        public override Interfaces.PrintPortSettings ParseHardwareProps(
            NameValueCollection props, 
            out bool IsDriver)
        {
            IsDriver = true;
            Interfaces.PrintPortSettings pps = new Interfaces.PrintPortSettings();
            pps.Port = 22222;
            
            return pps;
        }


        #region SharedPOSPrinterProvider Members

        public override bool DetectDriver(string sPrinterName)
        {
            if (sPrinterName == null)
                return false;
            // Stores the matched name for Caption.
            m_sCaption = sPrinterName;
            // Any driver name containing CUSTOM in any letter case matches; since the caption is
            // set first, a failed check still changes it.
            return sPrinterName.ToUpper().IndexOf("CUSTOM") != -1;
        }

        #endregion

        #region EpsonLikeProvider Members

        /// <summary>
        /// Reports no status enquiry for the driver connection, unlike the serial form.
        /// </summary>
        public override bool CanStateEnquiry
        {
            get
            {
                return false;
            }
        }

        #endregion

        public override bool CustomDetect() { return true; }
        public override bool Detect(PrintPortSettings pps) { return false; }
	}

	/// <summary>
	/// Decoded view of the six-byte status reply; every field stays false unless Parse sets it.
	/// </summary>
	public class CustomV80PrinterState
	{
		public bool DataError=false;
		public bool PaperNotPresent=false;
		public bool NearPaperEnd=false;
		public bool TicketInOutput=false;
		public bool CoverOpened1=false;
		public bool CoverOpened2=false;
		public bool Spooling=false;
		public bool DragMotorOn=false;
		public bool LFKeyPreset=false;
		public bool FFKeyPreset=false;
		public bool HeadOverheat=false;
		public bool RS232Error=false;
		public bool ErrorPowerSupply=false;
		public bool CommandError=false;
		public bool PaperJam=false;
		public bool CutterError=false;
		public bool RAMError=false;
		public bool EEPROMError=false;
		public bool FlashError=false;

		/// <summary>
		/// Only faults count: near paper end, ticket in output, spooling, motor running and pressed
		/// LF or FF keys all leave AllOk true.
		/// </summary>
		public bool AllOk
		{
			get
			{
				return 
					!DataError && 
					!PaperNotPresent &&  
					!CoverOpened1 && 
					!CoverOpened2 && 
					!HeadOverheat && 
					!RS232Error && 
					!ErrorPowerSupply && 
					!CommandError && 
					!PaperJam && 
					!CutterError && 
					!RAMError && 
					!EEPROMError && 
					!FlashError;
			}
		}

		public static CustomV80PrinterState Parse(byte [] bytes)
		{
			CustomV80PrinterState p=new CustomV80PrinterState();
			
			// Bytes 0 and 1 are never read; flags come from bytes 2 to 5, and a wrong length sets
			// only DataError.
			if (bytes==null || bytes.Length!=6)
				p.DataError=true;
			else
			{
				p.PaperNotPresent=(bytes[2]&1)>0;
				p.NearPaperEnd=(bytes[2]&4)>0;
				p.TicketInOutput=(bytes[2]&32)>0;
				
				p.CoverOpened1=(bytes[3]&1)>0;
				p.CoverOpened2=(bytes[3]&2)>0;
				p.Spooling=(bytes[3]&4)>0;
				p.DragMotorOn=(bytes[3]&8)>0;
				p.LFKeyPreset=(bytes[3]&32)>0;
				p.FFKeyPreset=(bytes[3]&64)>0;

				p.HeadOverheat=(bytes[4]&1)>0;
				p.RS232Error=(bytes[4]&2)>0;
				p.ErrorPowerSupply=(bytes[4]&8)>0;
				p.CommandError=(bytes[4]&32)>0;
				p.PaperJam=(bytes[4]&64)>0;

				p.CutterError=(bytes[5]&1)>0;
				p.RAMError=(bytes[5]&4)>0;
				p.EEPROMError=(bytes[5]&8)>0;
				p.FlashError=(bytes[5]&64)>0;
			}
			return p;
		}

		/// <summary>
		/// Adds one line per set flag in field order, each ending with a newline; an empty string
		/// means no flag is set.
		/// </summary>
		public override string ToString()
		{
			string s="";
			
			if (DataError)
				s+="Вернулся неверный формат состояния при возврате состояния."+Environment.NewLine;
			if (PaperNotPresent)
				s+="Бумага закончилась."+Environment.NewLine;
			if (NearPaperEnd)
				s+="Бумага заканчивается."+Environment.NewLine;
			if (TicketInOutput)
				s+="Чек в презентере."+Environment.NewLine;
			
			if (CoverOpened1)
				s+="Кожух откинут (1)."+Environment.NewLine;
			if (CoverOpened2)
				s+="Кожух откинут (2)."+Environment.NewLine;
			if (Spooling)
				s+="Данные кешируются."+Environment.NewLine;
			if (DragMotorOn)
				s+="Мотор протяжки работает."+Environment.NewLine;
			if (LFKeyPreset)
				s+="Нажата кнопка LF."+Environment.NewLine;
			if (FFKeyPreset)
				s+="Нажата кнопка FF."+Environment.NewLine;
			
			if (HeadOverheat)
				s+="Перегрев термопечатающей головки."+Environment.NewLine;
			if (RS232Error)
				s+="Ошибка порта RS232."+Environment.NewLine;
			if (ErrorPowerSupply)
				s+="Ошибка электропитания."+Environment.NewLine;
			if (CommandError)
				s+="Неверная команда."+Environment.NewLine;
			if (PaperJam)
				s+="Бумага застряла."+Environment.NewLine;

			if (CutterError)
				s+="Нож не работает."+Environment.NewLine;
			if (RAMError)
				s+="Память RAM испорчена."+Environment.NewLine;
			if (EEPROMError)
				s+="Память EEPROM испорчена."+Environment.NewLine;
			if (FlashError)
				s+="Память Flash испорчена."+Environment.NewLine;

			return s;
		}

	}
}

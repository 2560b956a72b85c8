using System;
using System.Collections.Specialized;
using Interfaces;
using RS232;
using System.IO;
namespace PrintModule
{
	/// <summary>
	/// Carries one parsed status snapshot to event handlers; the field is public and can be
	/// reassigned after construction.
	/// </summary>
	public class PrinterStateEventArgs:EventArgs
	{
		public PrinterState PrinterState;
		public PrinterStateEventArgs(PrinterState ps)
		{
			PrinterState = ps;
		}
	}
	/// <summary>
	/// Base for per-make drivers: each override returns raw command bytes for the port or driver,
	/// and the caller sends them in order.
	/// </summary>
	public abstract class PrinterCmdProvider  
	{
		//абстрактные методы
		//информация о доп параметрах аппаратуры из секции hardware
		public abstract Interfaces.PrintPortSettings ParseHardwareProps(NameValueCollection props,out bool IsDriver);

		//перезагрузка принтера 
		public abstract byte[] StartPrint();
	
		//команда резки
		public abstract byte[] Cut();
	
		//вывод строки
		public abstract byte[] StrToBytes(string s);
		public abstract string BytesToStr(byte[] bytes);
	
		//команды управления
		//размер шрифта число от 1-до 3
		public abstract byte[] FontSize(byte size);
		//расширенн вариант(по высоте и ширине)
		public abstract byte[] FontSize(byte height,byte width);
		//выравнивание 0-лево 1-центр 2-право
		public abstract byte[] Align(byte val);
		//выбор шрифта 
		public abstract byte[] Font(byte val);

		//время задержки после сброса
		public abstract int TimeoutAfterReset{get;}
		/// <summary>
		/// Expects exactly StateBytesLength bytes, read back after sending the PrinterState()
		/// command.
		/// </summary>
		public abstract PrinterState ParseStateBytes(byte[] bytes);
		public abstract byte[]PrinterState();
		public abstract int StateBytesLength{get;}
		public abstract byte[]Reset();
		/// <summary>
		/// When false, the printer cannot report status, and PrinterState/ParseStateBytes return
		/// empty or default values.
		/// </summary>
		public abstract bool CanStateEnquiry{get;}
	

		//виртуальные методы
		public virtual string GetIDDevice()
		{return "не реализовано";}
		/// <summary>
		/// Null together with a DetectBytesLength of 0 means the make has no probe command.
		/// </summary>
		public virtual byte[] DetectBytes()
		{return null;}
		public virtual int DetectBytesLength()
		{
			return 0;}
		public virtual bool CustomDetect()
		{return false;}
		/// <summary>
		/// Emits count LF+CR pairs, so FEED(3) gives 6 bytes; zero or a negative count gives an
		/// empty array.
		/// </summary>
		public virtual byte[] FEED(int count)
		{
			MemoryStream m=new MemoryStream();
			for(int i=0;i<count;i++)
			{
			   m.WriteByte((byte)PrintCodes.LF);
			   m.WriteByte((byte)PrintCodes.CR);
			}
			m.Flush();
			// ToArray still works after Close, so the buffer can be closed before it is copied
			// out.
			m.Close();
			return m.ToArray();
		}
		//процедура определения принтера с порта
		public virtual bool Detect(PrintPortSettings pps)
		{return false;}
		//процедура определения байтов
		public virtual bool ParseDetectBytes(byte[] bytes)
		{return false;}
		//список возможных настроек принтера на порту
		public virtual PrintPortSettings[] GetPortSettings(int Port)
		{return new PrintPortSettings[0];}
		//возвращает id устройства
		public virtual string Caption()
		{return "Неизвестно";}
		//возвращает максимальное число символов в строчке данного принтера
		public virtual int MaxSymbolInLine()
		{return 0;}
		

		public virtual bool ExactDetect()
		{return false;}
		public virtual bool DetectDriver(string sPrinterName)
		{return false;}
		public virtual string Description()
		{return "";}

		public virtual string[] Features()
		{
			return new string[0];
		}

		public virtual bool replaceTagInPattern()
		{return true;}

		/// <summary>
		/// Shared by the Swecoin and Star status texts so paper messages read the same for every
		/// make.
		/// </summary>
		public static string CONSTERRPAPEROUT = "Бумага закончилась. ";
		public static string CONSTERRPAPERNEAROUT = "Бумага заканчивается. ";

		


	
	}
}

/*
 * Holds serial port settings for printing, with defaults of port 1, 9600 baud, no parity, one stop
 * bit and 8 data bits. StoredString writes them as "Key=Value" pairs joined by '|', with enums as
 * their names, and reading that string back restores the same values.
 */
using System;
using System.Windows.Forms;
using RS232;

namespace PrintModule
{
	public class PrintPortSettings
	{
		public int Port = 1;
		public int BaudRate = 9600;
		public Rs232.DataParity Parity = Rs232.DataParity.dpNone;
		public Rs232.DataStopBit StopBit = Rs232.DataStopBit.sbOneStopBit;
		public int DataBit = 8;

		public PrintPortSettings() {}
		public PrintPortSettings(int Port, int BaudRate, Rs232.DataParity Parity, Rs232.DataStopBit StopBit, int DataBit) {
			this.Port = Port;
			this.BaudRate = BaudRate;
			this.Parity = Parity;
			this.StopBit = StopBit;
			this.DataBit = DataBit;
		}

		public override string ToString() {
			return string.Format("Настр.порта: Port={0}, BaudRate={1}, Parity={2}, StopBit={3}, DataBit={4}", Port, BaudRate, Parity, StopBit, DataBit);
		}
		public string StoredString{
			get{return string.Format("Port={0}|BaudRate={1}|Parity={2}|StopBit={3}|DataBit={4}", Port, BaudRate, Parity, StopBit, DataBit);}
			set{
				foreach(string pair in value.Split('|')){
					// A pair with no '=' throws IndexOutOfRangeException here; unknown keys are
					// skipped, and keys left out keep their current values.
					string sKey=pair.Split('=')[0], sValue=pair.Split('=')[1];
					switch(sKey){
						case "Port": Port=Int32.Parse(sValue); break;
						case "BaudRate": BaudRate=Int32.Parse(sValue); break;
						// Enum.Parse here is case-sensitive, so the name must match what the
						// getter wrote; plain numeric text is also accepted.
						case "Parity": Parity=(Rs232.DataParity)Enum.Parse(typeof(Rs232.DataParity), sValue); break;
						case "StopBit": StopBit=(Rs232.DataStopBit)Enum.Parse(typeof(Rs232.DataStopBit), sValue); break;
						case "DataBit": DataBit=Int32.Parse(sValue); break;
						default:break;
					}
				}
			}
		}
	}
}

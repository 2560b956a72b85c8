using RS232;

namespace Interfaces
{
	/// <summary>
	/// The settings that ParseHardwareProps returns; being a PrintModule.PrintPortSettings, they go
	/// straight to Detect().
	/// </summary>
	public class PrintPortSettings:PrintModule.PrintPortSettings
	{
		public PrintPortSettings() {}
		public PrintPortSettings(int Port, int BaudRate, Rs232.DataParity Parity, Rs232.DataStopBit StopBit, int DataBit)
			:base(Port,BaudRate,Parity,StopBit,DataBit) {}
	}
}

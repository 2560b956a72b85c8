namespace Interfaces
{
	//управляющие байты
	public enum PrintCodes
	{
		LF=0x0A,
		CR=0x0D,
		ESC=0x1B,
		GS=0x1D,
		CAN=0x18,
		RS=0x1E,
		/// <summary>
		/// 0x21 is the '!' of GS !, sent after GS, not a control byte of its own.
		/// </summary>
		EXCLAMATION=0x21	//GS ! - размер символов
	}
}

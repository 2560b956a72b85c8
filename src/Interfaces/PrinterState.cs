namespace Interfaces
{
	/// <summary>
	/// Two states under two sets of names: the Star and Swecoin providers write PRINT_OK/PRINT_FAIL,
	/// the Citizen, Custom and SysFuture providers write Ok/Error.
	/// </summary>
	public enum CanPrintEnum
	{
		PRINT_OK,
		PRINT_FAIL,
		Ok=PRINT_OK,
		Error=PRINT_FAIL
	}

	/// <summary>
	/// What ParseStateBytes makes of a status reply.
	/// </summary>
	public class PrinterState
	{
		public CanPrintEnum CanPrint;
		public bool PaperOut;
		public string Details;
	}
}

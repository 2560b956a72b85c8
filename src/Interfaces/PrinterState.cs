namespace Interfaces
{
	public enum CanPrintEnum
	{
		PRINT_OK,
		PRINT_FAIL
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

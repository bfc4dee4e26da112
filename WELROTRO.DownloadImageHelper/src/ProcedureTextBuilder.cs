/*
 * Produces a one-line text for a procedure by loading its data into an interop interpreter object
 * and asking it to format the procedure.
 */
namespace WELROTRO.DownloadImageHelper
{
	using System;
	using Interop.EtecHawk;

	internal class ProcedureTextBuilder
	{
		public static string GetTextFor(Procedure procedure)
		{
			IProcedureInterpreterDisp procedureInterpreter = new Adm1InterpreterClass();
			procedureInterpreter.Procedure = procedure.ProcedureData;

			// The interpreter object is used through its IProcedureText interface; the cast throws
			// if that interface is not implemented.
			IProcedureText procedureText = ((IProcedureText) procedureInterpreter);

			string procedureTextWithCarriageReturnsAndLineFeeds;
			procedureText.Format(out procedureTextWithCarriageReturnsAndLineFeeds);

			// Keeps only the text before the first CRLF: "A\r\nB" gives index 1 and returns "A",
			// and text without CRLF is returned whole.
			int index = procedureTextWithCarriageReturnsAndLineFeeds.IndexOf("\r\n");
			if (index == -1)
				return procedureTextWithCarriageReturnsAndLineFeeds;
			            
			return procedureTextWithCarriageReturnsAndLineFeeds.Substring(0, index);
		}
	}
}

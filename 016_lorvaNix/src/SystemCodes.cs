/*
 * Numeric codes shared across the program: error results, blood pressure measurement methods and
 * the connection choice.
 */
using System.Web;

namespace lorvaNix
{
	public class SystemCodes
	{
		public enum errCodes : int
		{
			/// <summary>
			/// Zero means success and every failure code is negative.
			/// </summary>
			CASE_NOT_FOUND = -11,
			NO_PHYSIO = -10,
			EXCEPTION = -1,
			SUCCESS = 0
		}

		public enum BP_Method : int
		{
			ArtLine = 3150,
			AutoCuff = 3155,
			ManualCuff = 3160,
			PalpatedCuff = 3165,
			VenousLine = 3170
		}

		public enum ConnectionType : int
		{
			TestConnection = 0,
			ProdConnection = 1
		}
	}
}

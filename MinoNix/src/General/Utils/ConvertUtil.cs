namespace MinoNix.General.Utils
{
	/// <summary>
	/// Text form of the flags in the rules store.
	/// </summary>
	public class ConvertUtil
	{
		private ConvertUtil()
		{
		}

		public static string BoolToStr(bool value)
		{
			return(value ? "true" : "false");
		}

		/// <summary>
		/// Reads back what BoolToStr writes; any other text, such as the empty value of a missing
		/// tag, reads as false.
		/// </summary>
		public static bool ParseBool(string value)
		{
			bool result;
			bool.TryParse(value, out result);
			return(result);
		}
	}
}

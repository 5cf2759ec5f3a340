namespace Arsenal.Core.Utils
{
	/// <summary>
	/// Shared constants for tolerance checks and the XML escaping markers.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// Tolerance for comparing doubles as equal.
		/// </summary>
		public const double FUZZ = 1e-06;

		public const string VARIABLE = "<Variable>";

		/// <summary>
		/// Marks a null attribute value in serialized XML.
		/// </summary>
		public const string XML_NULL = "{#NULL}";

		/// <summary>
		/// Prefix for tag names that would otherwise start with a digit.
		/// </summary>
		public const string XML_NUMB = "TAG_NUMB_";
	}
}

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

		/// <summary>
		/// Account of a user who has not signed in.
		/// </summary>
		public const string GuessNameUser = "Guest";

		/// <summary>
		/// AutoCAD's name of the model layout.
		/// </summary>
		public const string SYS_MODEL_LAYOUT = "Model";

		/// <summary>
		/// The context type of a slide on a drawing.
		/// </summary>
		public const string SYS_2D_CONT_TYPE = "CAD";

		/// <summary>
		/// Layer of the faded background hatch drawn behind a slide.
		/// </summary>
		public const string CLASSIFICATION = "Classification";

		/// <summary>
		/// AutoCAD's solid-fill hatch pattern.
		/// </summary>
		public const string SOLID_HATCH_PATTERN = "SOLID";

		/// <summary>
		/// Block name under which a slide's stored drawing part is inserted.
		/// </summary>
		public const string VIEW_XREF = "VIEW_XREF";
	}
}

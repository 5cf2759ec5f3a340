using System.Windows;

namespace Arsenal.Core.Utils
{
	#region See DNA
	/// <summary>
	/// Kinds of value a DNA field can hold, from scalars up to lists and nested models.
	/// </summary>
	public enum DNADataType {
		BOOL,

		INT,

		DOUBLE,

		STRING,

		ENUM,

		LIST,

		MODEL
	}
	#endregion
}

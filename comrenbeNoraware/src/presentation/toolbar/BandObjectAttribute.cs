using System;

namespace com.renbeNor.aware.presentation.toolbar {
	/// <summary>
	/// Describes the name, style and help text of a band object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class BandObjectAttribute : Attribute
	{
		/// <summary>
		/// Public fields so they can be set as named arguments in attribute usage; Name and Style
		/// are also set by the two-argument constructor.
		/// </summary>
		public BandObjectStyle Style;
		public string Name;
		public string HelpText;
		
		public BandObjectAttribute() {}

		public BandObjectAttribute(string name, BandObjectStyle style) {
			Name = name;
			Style = style;
		}
	}
}

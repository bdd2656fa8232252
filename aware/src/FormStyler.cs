/*
 * Styles a Windows Forms control tree. ApplyFlatStyle changes the control it is given, then calls
 * itself on each child, so one call on a form reaches every nested control. It also offers a check
 * for single-threaded apartment threads and shared colors and fonts that are created once when the
 * type is first used.
 */
using System.Windows.Forms;
using System.Drawing;

public class FormStyler {
	/// <summary>
	/// The private constructor stops instances being made; every member is static.
	/// </summary>
	private FormStyler() {
	}

	/// <summary>
	/// Applies the current visual style to any control of an application. 
	/// </summary>
	/// <param name="pControl">The control to apply the style to.</param>
	static public void ApplyFlatStyle(Control pControl) {
		// The argument is checked before any cast or recursion takes place.
		ValidationException.RequireNonNull(new object[] { pControl });

		// The else-if chain applies at most one change per control. ButtonBase covers Button,
		// CheckBox and RadioButton.
		if (pControl is ButtonBase) {
			((ButtonBase)pControl).FlatStyle = FlatStyle.System;
		}
		else if (pControl is GroupBox) {
			((GroupBox)pControl).FlatStyle = FlatStyle.System;
		}
		else if (pControl is Syncfusion.Windows.Forms.Grid.GridControlBase) {
			((Syncfusion.Windows.Forms.Grid.GridControlBase)pControl).ThemesEnabled = true;
		}

		// Children are visited whether or not their parent matched a type above, and the recursion
		// goes as deep as the controls are nested.
		foreach (Control pChild in pControl.Controls) {
			FormStyler.ApplyFlatStyle(pChild);
		}
	}
	/// <summary>
	/// Returns true only when the calling thread is in a single-threaded apartment, which Windows
	/// Forms UI and COM features such as the clipboard and drag-and-drop need.
	/// </summary>
	static public bool IsStaThread() {
		return (System.Threading.Thread.CurrentThread.ApartmentState == System.Threading.ApartmentState.STA);
	}
	public static readonly Color ControlDarkColor = SystemColors.ControlDark;
	public static readonly Color WhiteColor = Color.White;
	public static readonly Color ControlColor = SystemColors.Control;
	public static readonly Color WindowColor = SystemColors.Window;
	public static readonly Color ControlTextColor = SystemColors.ControlText;
	public static readonly Color GrayColor = Color.Gray;
	/// <summary>
	/// FromArgb with three arguments sets alpha to 255, so these are opaque RGB (0, 0, 204) and
	/// (85, 26, 139).
	/// </summary>
	public static readonly Color BlueLinkColor = Color.FromArgb(0x0, 0x0, 0xCC);
	public static readonly Color VisitedLinkColor = Color.FromArgb(0x55 , 0x1A, 0x8B);

	/// <summary>
	/// The five fonts share one family name, decoded separately for each, with sizes in points and
	/// 0 passed as the GDI character set. They are shared static instances.
	/// </summary>
	public static readonly Font BoldFont10 = new Font(StringDecoder.Decode("\u001B(3;6"), 10, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
	public static readonly Font BoldFont9 = new Font(StringDecoder.Decode("\u001B(3;6"), 9, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
	public static readonly Font RegularFont9 = new Font(StringDecoder.Decode("\u001B(3;6"), 9, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
	public static readonly Font RegularFont8Point25 = new Font(StringDecoder.Decode("\u001B(3;6"), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
	public static readonly Font RegularFont10 = new Font(StringDecoder.Decode("\u001B(3;6"), 10, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
}

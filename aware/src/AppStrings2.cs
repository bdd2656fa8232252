/// <summary>
/// Holds a fixed set of read-only strings, each produced once by passing a literal to
/// StringDecoder.Decode while the class is statically initialized, in the order the fields are
/// declared. Callers read the static fields directly. Nothing changes them after initialization,
/// and the public constructor creates an instance that has no state of its own.
/// </summary>
public class AppStrings2 {
	/// <summary>
	/// Decode runs inside the static initializer, so an exception from it reaches the caller as a
	/// TypeInitializationException on first access to any field of this class.
	/// </summary>
	public static readonly string DefaultText = StringDecoder.Decode("");
	public static readonly string HeaderText = StringDecoder.Decode("\u0014?-");
	public static readonly string FooterText = StringDecoder.Decode("");
	public static readonly string PagesKeyText = StringDecoder.Decode("\u00195*#");
	public static readonly string ItemKeyText = StringDecoder.Decode("\u0019/.");
	public static readonly string FilterKeyText = StringDecoder.Decode("\n;).?");
	public static readonly string PlaceholderText = StringDecoder.Decode("");
	public static readonly string TitleKeyText = StringDecoder.Decode("\u00137*5(.");
	public static readonly string SubtitleKeyText = StringDecoder.Decode("\u001F\"*5(.");
	public static readonly string CountKeyText = StringDecoder.Decode("\u0015*?4");
	public static readonly string ListKeyText = StringDecoder.Decode("\n(34.");
	public static readonly string ListPathText = StringDecoder.Decode("\n(34.z\n(?,3?-");
	public static readonly string SaveLabelText = StringDecoder.Decode("\u0008?>5");
	public static readonly string OpenLabelText = StringDecoder.Decode("\u000F4>5");
	public static readonly string ExportLabelText = StringDecoder.Decode("\t?4>z\u000E5");
	public static readonly string ImportPathText = StringDecoder.Decode("\u000C3?-z\u0017?));=?)");
	public static readonly string ResetText = StringDecoder.Decode("");
	public static readonly string ErrorText = StringDecoder.Decode("");
	public static readonly string WarningText = StringDecoder.Decode("");
	public static readonly string InfoText = StringDecoder.Decode("");
	public static readonly string SuccessText = StringDecoder.Decode("");
	public static readonly string CancelText = StringDecoder.Decode("");
	public static readonly string ConfirmText = StringDecoder.Decode("");
	public static readonly string RetryText = StringDecoder.Decode("");
	public static readonly string SkipText = StringDecoder.Decode("");
	public static readonly string CloseText = StringDecoder.Decode("");

	/// <summary>
	/// Every member is static, so instances carry nothing; creating one is never needed to read the
	/// strings.
	/// </summary>
	public AppStrings2() {
	}
}

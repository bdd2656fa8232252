using System.Windows.Forms;
public partial class AppStrings
{
	private AppStrings(){}
	/// <summary>
	/// The default help topic; blank, like the topic ids below.
	/// </summary>
	public static string GetDefaultPath() { return string.Empty; }
	/// <summary>
	/// The help topic of the document grids; blank, like the topic ids below.
	/// </summary>
	public static string GetDocumentGridHelp() { return string.Empty; }
	public static string GetBasePath() { return GetDefaultPath(); }
	public static string GetBaseDirectory() { return GetDefaultPath();}
	public readonly static string StartupFolderPath = Application.StartupPath + StringDecoder.Decode("\u0006\u001B-;(?\u0012?6*t927");
	public readonly static string TextValueF = "";
	public readonly static string TextValueBnj = "";
	public readonly static string TextValueBnk = "";
	public readonly static string TextValueBnl = "";
	public readonly static string TextValueBnm = "";
	public readonly static string TextValueLowerF = "";
	public readonly static string TextValueG = "";
	public readonly static string TextValueH = "";
	public readonly static string TextValueI = "";
	public readonly static string TextValueJ = "";
	public readonly static string TextValueK = "";
	public readonly static string TextValueL = "";
	public readonly static string TextValueM = "";
	public readonly static string TextValueN = "";
	public readonly static string TextValueO = "";
	public readonly static string TextValueP = "";
	public readonly static string TextValueQ = "";
	public readonly static string TextValueR = "";
	public readonly static string TextValueS = "";
	public readonly static string TextValueT = "";
	public readonly static string TextValueU = "";
	public readonly static string TextValueV = "";
	public readonly static string TextValueW = "";
	public readonly static string TextValueX = "";
	public readonly static string TextValueY = "";
	public readonly static string TextValueZ = "";
	public readonly static string TextValueUpperA = "";
	public readonly static string TextValueUpperB = "";
	public readonly static string TextValueUpperC = "";
	public readonly static string TextValueUpperD = "";
	public readonly static string TextValueUpperE = "";
}

/*
 * Supplies static text values: help topic ids and other text fields that are empty strings,
 * getters that return empty strings, and one folder path built from the startup folder. Every
 * field shown is readonly, so callers only read these values and nothing changes them at run time.
 */
using System.Windows.Forms;
public partial class AppStrings
{
	/// <summary>
	/// The private constructor keeps the class from being instantiated, so its members are used
	/// statically.
	/// </summary>
	private AppStrings(){}
	/// <summary>
	/// The default help topic; blank, like the topic ids below.
	/// </summary>
	public static string GetDefaultPath() { return string.Empty; }
	/// <summary>
	/// The help topic of the document grids; blank, like the topic ids below.
	/// </summary>
	public static string GetDocumentGridHelp() { return string.Empty; }
	/// <summary>
	/// Both base-path getters forward to GetDefaultPath, so they return the empty string too, and
	/// changing GetDefaultPath changes all three.
	/// </summary>
	public static string GetBasePath() { return GetDefaultPath(); }
	public static string GetBaseDirectory() { return GetDefaultPath();}
	/// <summary>
	/// Evaluated once when the type initializes: Application.StartupPath with the text from
	/// StringDecoder.Decode appended directly, with no separator added here.
	/// </summary>
	public readonly static string StartupFolderPath = Application.StartupPath + StringDecoder.Decode("\u0006\u001B-;(?\u0012?6*t927");
	/// <summary>
	/// These fields are readonly and empty, so a control given one of them gets a blank help topic
	/// or text.
	/// </summary>
	public readonly static string OptionsHelp = "";
	public readonly static string SearchViewHelp = "";
	public readonly static string SearchViewTabsHelp = "";
	public readonly static string SearchResultsHelp = "";
	public readonly static string TextValueBnm = "";
	public readonly static string TextValueLowerF = "";
	public readonly static string TextValueG = "";
	public readonly static string TextValueH = "";
	public readonly static string TextValueI = "";
	public readonly static string TextValueJ = "";
	public readonly static string TreeHelp = "";
	public readonly static string TextValueL = "";
	public readonly static string TextValueM = "";
	public readonly static string TextValueN = "";
	public readonly static string TextValueO = "";
	public readonly static string TabbedViewHelp = "";
	public readonly static string TextValueQ = "";
	public readonly static string QuickSearchHelp = "";
	public readonly static string KeywordsHelp = "";
	public readonly static string SearchNameHelp = "";
	public readonly static string SourceHelp = "";
	public readonly static string AssignHelp = "";
	public readonly static string NewSourceButtonHelp = "";
	public readonly static string ClearSearchHistoryButtonHelp = "";
	public readonly static string ResetSearchButtonHelp = "";
	public readonly static string ExplorerButtonHelp = "";
	public readonly static string SearchButtonHelp = "";
	public readonly static string ForwardButtonHelp = "";
	public readonly static string TextValueUpperC = "";
	public readonly static string HelpButtonHelp = "";
	public readonly static string TextValueUpperE = "";
}

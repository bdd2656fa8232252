/// <summary>
/// Messages of the search group and search settings classes.
/// </summary>
public class ABStrings
{
	public static string ABEX141 { get { return "A search group must belong to a project."; } }
	public static string ABEX142 { get { return "The search could not be found: "; } }
	public static string ABEX154 { get { return "Only searches can be children of a search group."; } }
	public static string ABEX156 { get { return "The search group does not belong to a project."; } }
	public static string ABEX158 { get { return "The number is out of range; its limit is "; } }
	public static string ABEX159 { get { return "Added search "; } }
	public static string ABEX160 { get { return "Ran the new search of {0}"; } }
	public static string ABEX161 { get { return "Only one search can be imported at a time."; } }
	public static string ABEX162 { get { return "An imported search was not added to the search group."; } }
	public static string ABEX163 { get { return " is not in the search group."; } }
	public static string ABEX168 { get { return "The ratio to score is out of range; its limit is "; } }
	public static string ABEX169 { get { return "The number of results or the ratio to score changed from "; } }
	public static string ABEX170 { get { return "Number of queries changed from "; } }
	public static string ABEX171 { get { return "A list of sources may hold no source only on its own."; } }
}

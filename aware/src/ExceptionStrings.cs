/// <summary>
/// Messages of the exceptions raised by the search classes.
/// </summary>
public class ExceptionStrings
{
	public static string ObjsNotEmpty { get { return "The list holds an empty search engine."; } }
	public static string ListEnumeratorNotStarted { get { return "The enumeration has not started."; } }
	public static string ListEnumeratorPastEnd { get { return "The enumeration is past the end of the list."; } }
	public static string ObjectInitFailedExceptionMsg { get { return "The search could not be created."; } }
	public static string QueryRequired { get { return "Enter a query to search for."; } }
	public static string SearchNotRunMsg { get { return "The search was not run: there are no terms to search for."; } }
}

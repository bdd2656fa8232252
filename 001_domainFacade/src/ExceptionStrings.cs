/// <summary>
/// Messages of the exceptions raised by the search classes.
/// </summary>
public class ExceptionStrings
{
	public static string ObjsNotEmpty { get { return "The list holds an empty search engine."; } }
	public static string ListEnumeratorNotStarted { get { return "The enumeration has not started."; } }
	public static string ListEnumeratorPastEnd { get { return "The enumeration is past the end of the list."; } }
}

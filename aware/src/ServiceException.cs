/// <summary>
/// Use when writing an exception handler.  This exception is used where a
/// built-in failure exception wouldn't be appropriate, or where it's worth
/// an implementations narrow exception handling explicitly filter
/// for the source of an error.
/// </summary>
public class ServiceException : CriticalException
{
	#region Construction
	public ServiceException(string message) : base(message)
	{}
	#endregion
}

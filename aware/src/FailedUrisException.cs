using AWARE;
using System.Collections;

/// <summary>
/// Use when a set of resources could not be opened.
/// </summary>
public class FailedUrisException : CriticalException
{
	#region Construction
	public FailedUrisException(ArrayList failedUris) : base(
			Resources.CannotOpenResources)
	{	if (failedUris == null || failedUris.Count == 0)
		{	throw new ValidationException(Resources.DevException); }
		_fails = failedUris; }
	#endregion

	private ArrayList _fails;


	#region Properties
	public ArrayList Failures
	{	[System.Runtime.CompilerServices.SpecialName]
		get
		{	return _fails; }
	}
	#endregion
}

/*
 * Signals that a URI could not be opened and exposes that URI through FailedURI. The two
 * constructors that take a message throw ValidationException if any of their arguments is null.
 */
using AWARE;
using System;

/// <summary>
/// Use when a URI cannot be opened.
/// </summary>
public class FailedUriException : CriticalException
{
	#region Construction
	/// <summary>
	/// Uses the resource message for an unopenable resource and applies the same null checks to
	/// failedUri.
	/// </summary>
	public FailedUriException(Uri failedUri) : this(
			Resources.CannotOpenResource, failedUri)
	{}
	public FailedUriException(string message, Uri failedUri) : base(message)
	{	ValidationException.RequireNonNull(message, failedUri);
		_uri = failedUri; }
	public FailedUriException(string message, Exception e, Uri failedUri) : base(message, e)
	{	ValidationException.RequireNonNull(message, e, failedUri);
		_uri = failedUri; }
	#endregion
	#region Attributes
	private Uri _uri;
	#endregion
	#region Properties
	public Uri FailedURI
	{	[System.Runtime.CompilerServices.SpecialName]
		get
		{	return _uri; }
	}
	#endregion
}

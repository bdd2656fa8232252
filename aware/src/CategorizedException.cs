using AWARE;
using System;

/// <summary>
/// Use this exception to signal a failure expected in normal program use.
/// An integrated program author might want to wrap calls into this
/// application inside try...catches for this exception;
/// consider it a means of alternate successful program execution.
/// </summary>
public sealed class CategorizedException : CriticalException
{
	#region Construction
	public CategorizedException() : base(Resources.MaxAwareRootExceptionMessage)
	{}
	public CategorizedException(string message) : base(message)
	{}
	public CategorizedException(string message,
			bool isBecauseFeatureDisabled) : this(message)
	{	_becauseDisabled = isBecauseFeatureDisabled;
		if (_becauseDisabled)
		{	_category = StringDecoder.Decode("\u001C?;./(?z\u001E3);86?>"); } }
	public CategorizedException(string category, string message) : this(message)
	{	_category = category; }
	public CategorizedException(
			string message, Exception e) :
			base(string.Format(message, e.Message), e)
	{	if (e is CategorizedException)
		{	return; }
		TraceLogger.GetInstance().LogMessage(
				"Task: Encapsulating an exception; original message: " +
				e.Message + StringDecoder.Decode("s")); }
	public CategorizedException(string category, string message,
			Exception e) : this(message, e)
	{	_category = category; }
	#endregion
	#region Attributes
	private string _category = StringDecoder.Decode("\u001B-;(?z\r;(434=");
	private bool _becauseDisabled = false;
	#endregion
	#region Properties
	/// <summary>
	/// A means for the dev to classify a filter exception for the user.
	/// </summary>
	public string Category
	{	[System.Runtime.CompilerServices.SpecialName]
		get
		{	return _category; }
	}
	/// <summary>
	/// A means for the dev to classify a filter exception for the user.
	/// </summary>
	public bool IsBecauseFeatureDisabled
	{	[System.Runtime.CompilerServices.SpecialName]
		get
		{	return _becauseDisabled; }
	}
	#endregion
}

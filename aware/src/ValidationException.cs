/*
 * Validation failure that logs itself, plus static guards that throw it. Each constructor writes
 * the message, and the inner exception when present, to the trace log. RequireNonNull and
 * RequireElementsOfType throw it for bad arguments.
 */
using AWARE;
using System;
using System.Collections;
using System.Resources;

public sealed class ValidationException : CriticalException
{
	#region Construction
	public ValidationException() : base(
			Resources.RootExceptionMessage)
	{	parseInnerException(); }
	public ValidationException(string message) : base(message)
	{	parseInnerException(); }
	public ValidationException(string message, Exception e) : base(message, e)
	{	parseInnerException(); }
	#endregion
	/// <summary>
	/// A null array, as a lone null literal produces, throws UninitializedInput. Otherwise the
	/// first null element throws with its zero-based index, so RequireNonNull(msg, null) reports
	/// #1.
	/// </summary>
	public static void RequireNonNull(
			params object[] nulls)
	{	if (nulls == null)
		{	throw new ValidationException(Resources.UninitializedInput); }
		int count = nulls.Length;
		for (int index = 0; index < count; index++)
		{	if (nulls[index] == null)
			{	throw new ValidationException("Input parameter #" + index
						+ StringDecoder.Decode("t")); } } }
	/// <summary>
	/// A null or empty list passes. Each element must be non-null and be of the type, a subclass of
	/// it, or implement it as an interface found by its full name.
	/// </summary>
	public static void RequireElementsOfType(IList list, Type type)
	{	if (list != null && list.Count > 0)
		{	IEnumerator items = list.GetEnumerator();
			while (items.MoveNext())
			{	if (items.Current == null)
				{	throw new ValidationException(Resources.UninitializedParameter); }
				Type t = items.Current.GetType();
				bool inherits = t.Equals(type);
				if (inherits == false) {
					inherits = t.IsSubclassOf(type); }
				if (inherits == false) {
					inherits = t.GetInterface(type.ToString()) != null; }
				if (inherits == false)
				{	throw new ValidationException(Resources.InappropriateParameterType); } } } }
	private void parseInnerException()
	{	String text = Message;
		if (this.InnerException != null)
		{	text = text + StringDecoder.Decode("zr") + InnerException + StringDecoder.Decode("s"); }
		TraceLogger.GetInstance().LogError(text);
	}
}

/*
 * Abstract exception base whose protected constructors pass the message and inner exception
 * straight to ApplicationException.
 */
#region Using Directives

using System;

#endregion

public abstract class CriticalException : System.ApplicationException
{
	protected CriticalException () {}
	protected CriticalException (string message) : base(message) {}
	protected CriticalException (string message, Exception e) : base(message, e) {}
}

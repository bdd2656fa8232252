/// <summary>
/// Avoid using this class as much as possible.
/// It is the root class for the exceptions that are natural
/// to the program.  Its purpose is to allow users to decide how
/// they want to messages on the front-end.  For example, the user may
/// put up messages that are not alarmed like, filter not currently
/// enabled.
/// </summary>
public class MessageException : CriticalException
{
	#region Construction
	public MessageException(string message) : base(message)
	{}
	#endregion
}

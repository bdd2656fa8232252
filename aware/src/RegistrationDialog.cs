/// <summary>
/// Asks for the serial number to activate.
/// </summary>
public class RegistrationDialog : TextPromptDialog, IRegistrationDialog
{
	public RegistrationDialog() : base("Type the serial number of your licence:", "Activate licence", "&Activate")
	{
	}

	/// <summary>
	/// The serial number as typed.
	/// </summary>
	public string SerialNumber
	{
		get
		{
			return Answer;
		}
		set
		{
			Answer = value;
		}
	}
}

/// <summary>
/// A class with no fields or members beyond an empty public constructor.
/// </summary>
public class EmptyPlaceholder
{
	public EmptyPlaceholder()
	{
	}
}

/// <summary>
/// Reads whitespace-separated tokens from a text file
/// </summary>
public class TokenReader
{
	private bool atStart = true;
	private System.IO.TextReader reader;

	public TokenReader(string filename) 
	{ 
		reader = System.IO.File.OpenText(filename);
	}

	~TokenReader()
	{
		this.Close();
	}

	public void Close()
	{
		if((reader) != null)
		{
			(reader).Close();
			reader = null;
			System.Threading.Thread.Sleep(0);
		}
	}


	/// <summary>
	/// Reads the next token, skipping the leading whitespace;
	/// returns null at the end of the document
	/// </summary>
	public string ReadNextToken()
	{
		if ( atStart ) 
		{
			while ( !IsAlphanumericOrEnd((reader.Peek())) )
				(reader).Read();
			
			atStart = false;
		}
		while(((reader).Peek() >= 0) && ((reader).Peek() <= 32))
		{
			(reader).Read();
		}

		if((reader).Peek() < 0)
		{
			return null;
		}

		string returnValue = StringDecoder.Decode("");
		int inputChar;

		while((inputChar = (reader).Read()) > 32) 
		{
			returnValue = returnValue + (char)inputChar;
		}

		return returnValue;
	}

	private bool IsAlphanumericOrEnd(int input)
	{
		if (input < 0)  { return true; }
		if (input >= 'a' && input <= 'z') { return true; }
		if (input >= 'A' && input <= 'Z') { return true; }
		if (input >= '0' && input <= '9') { return true; }
		return false;
	}
}

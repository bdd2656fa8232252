/// <summary>
/// Decodes encoded string literals.
/// </summary>
internal static class StringDecoder
{
	/// <summary>
	/// Decode an encoded string literal
	/// </summary>
	/// <param name="encoded">Encoded text</param>
	/// <returns>Decoded, interned text</returns>
	internal static string Decode(string encoded)
	{
		char[] chars = encoded.ToCharArray();
		for(int i = chars.Length - 1; i >= 0; i--)
		{
			chars[i] = (char)(chars[i] ^ 0x5A);
		}
		return string.Intern(new string(chars));
	}
}

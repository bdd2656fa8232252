/// <summary>
/// Returns a plural suffix for a count: none for one, an error for a negative count.
/// </summary>
public class PluralSuffixProvider
{
    public static string GetPluralSuffix(int count)
    {
        if(count<0) throw new ValidationException("Format error!");
        if(1==count) return "";
        return StringDecoder.Decode(")");
    }
    
}

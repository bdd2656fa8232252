public class PluralSuffixProvider
{
    public static string GetPluralSuffix(int i)
    {
        if(i<0) throw new ValidationException("Format error!");
        if(1==i) return "";
        return StringDecoder.Decode(")");
    }
    
}

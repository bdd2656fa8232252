/*
 * Turns a stored string into its text by XOR-ing every character with 90, and returns the interned
 * result.
 */
using System;


internal static class StringDecoder
{
    internal static string Decode(string str)
    {
        char[] the_ch =str.ToCharArray();
        for(int i=the_ch.Length; 0<i; i--)
        {
            the_ch[i-1]^=(char) 90;
        }
        return String.Intern(new string(the_ch));
    }
}

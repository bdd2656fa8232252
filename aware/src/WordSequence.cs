/*
 * Abstract search term built from word ids that also carries a score, with a nested comparer that
 * sorts sequences by descending score and breaks ties with the inherited comparison.
 */
using System;

[Serializable()]
public abstract class WordSequence: SearchTerm
{
    public WordSequence(int[] words) : base(words) { }
    protected WordSequence(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    protected WordSequence() { }

    public abstract double Score
    {
        get;
    }
    public class ScoreComparer : System.Collections.IComparer
    {
        public int Compare(object one, object two)
        {
            WordSequence first = one as WordSequence;
            WordSequence second = two as WordSequence;
            double distance;
            
            ValidationException.RequireNonNull(new object[]{first, second});
            
            distance = second.Score - first.Score;
            if(distance != 0)
                return second.Score.CompareTo(first.Score);

            // Equal scores fall back to the base term comparison.
            return first.CompareTo(second);
        }
    }

}

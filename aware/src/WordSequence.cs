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
            // An argument that is not a WordSequence becomes null here.
            WordSequence ev = one as WordSequence;
            WordSequence id = two as WordSequence;
            double if_distance;
            
            object[] in_array = new object[]{ev, id};
            ValidationException.RequireNonNull(in_array);
            
            // Second minus first puts the higher score first. A NaN score makes the difference
            // nonzero, and CompareTo still orders it.
            if_distance = id.Score - ev.Score;
            if(if_distance != 0)
                return id.Score.CompareTo(ev.Score);

            // Equal scores fall back to the base term comparison.
            return ev.CompareTo(id);
        }
    }

}

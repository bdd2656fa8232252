public interface IAnnotatable
{
	/// <summary>
	/// Annotation of the concept node.
	/// </summary>
	string Annotation { get; set;}

}

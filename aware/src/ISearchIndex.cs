/*
 * Full-text index contract: add content under ids, remove, search within given ids, flush.
 */
using System.Collections;

public interface ISearchIndex
{
	void Add(string content, ulong contextId, ulong contentId);
	void Remove(ArrayList context);
	void Remove(ulong contentId);
	ArrayList FindInDocuments(string text, ArrayList ids);
	ArrayList FindInContext(string text, ArrayList ids);
	void Flush();
}

// Stands in for DotnetPark.NLucene.Store (not served by NuGet): Directory, RamDirectory and FsDirectory,
// handed on to Lucene.Net 4.8 RAMDirectory and FSDirectory.
using Lucene.Net.Index;
using Lucene.Net.Util;

namespace DotnetPark.NLucene.Store
{
	public abstract class Directory
	{
		internal readonly Lucene.Net.Store.Directory lucene;

		internal Directory(Lucene.Net.Store.Directory lucene)
		{
			this.lucene = lucene;
		}
	}

	public class RamDirectory : Directory
	{
		public RamDirectory()
			: base(new Lucene.Net.Store.RAMDirectory())
		{
		}
	}

	public class FsDirectory : Directory
	{
		FsDirectory(string path)
			: base(Lucene.Net.Store.FSDirectory.Open(path))
		{
		}

		// create puts a new, empty index in place of the folder's old one; other files stay.
		public static FsDirectory GetDirectory(string path, bool create)
		{
			FsDirectory directory = new FsDirectory(path);
			if (create)
			{
				IndexWriterConfig config = new IndexWriterConfig(LuceneVersion.LUCENE_48, null);
				config.OpenMode = OpenMode.CREATE;
				new IndexWriter(directory.lucene, config).Dispose();
			}
			return directory;
		}
	}
}

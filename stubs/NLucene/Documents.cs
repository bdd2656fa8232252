// Stands in for DotnetPark.NLucene.Documents (not served by NuGet): Document and Field,
// handed on to the Lucene.Net 4.8 Document, TextField and StringField.
using Lucene.Net.Documents;
using Lucene.Net.Index;

namespace DotnetPark.NLucene.Documents
{
	public class Document
	{
		internal readonly Lucene.Net.Documents.Document lucene;

		public Document()
			: this(new Lucene.Net.Documents.Document())
		{
		}

		internal Document(Lucene.Net.Documents.Document lucene)
		{
			this.lucene = lucene;
		}

		public void Add(Field field)
		{
			lucene.Add(field.lucene);
		}

		public Field this[string name]
		{
			get
			{
				IIndexableField field = lucene.GetField(name);
				return field == null ? null : new Field(field);
			}
		}
	}

	public class Field
	{
		internal readonly IIndexableField lucene;

		internal Field(IIndexableField lucene)
		{
			this.lucene = lucene;
		}

		public string Value
		{
			get { return lucene.GetStringValue(); }
		}

		// analysed and indexed, not stored
		public static Field UnStored(string name, string value)
		{
			return new Field(new TextField(name, value, Lucene.Net.Documents.Field.Store.NO));
		}

		// indexed as one term and stored
		public static Field Keyword(string name, string value)
		{
			return new Field(new StringField(name, value, Lucene.Net.Documents.Field.Store.YES));
		}
	}
}

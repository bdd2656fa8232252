// Stands in for DotnetPark.NLucene.Analysis (not served by NuGet): Analyzer, TokenStream, Tokenizer and Token.
// Lucene.Net 4.8 drives a subclass's TokenStream(field, reader) and Next() through the adapters below.
using System.IO;
using Lucene.Net.Analysis.TokenAttributes;

namespace DotnetPark.NLucene.Analysis
{
	public abstract class Analyzer
	{
		internal readonly Lucene.Net.Analysis.Analyzer lucene;

		protected Analyzer()
		{
			lucene = new AnalyzerAdapter(this);
		}

		public abstract TokenStream TokenStream(string fieldName, TextReader reader);
	}

	public abstract class TokenStream
	{
		public abstract Token Next();

		public abstract void Close();
	}

	public abstract class Tokenizer : TokenStream
	{
	}

	public class Token
	{
		internal readonly string text;
		internal readonly int start;
		internal readonly int end;

		public Token(string text, int start, int end)
		{
			this.text = text;
			this.start = start;
			this.end = end;
		}
	}

	sealed class AnalyzerAdapter : Lucene.Net.Analysis.Analyzer
	{
		readonly Analyzer analyzer;

		internal AnalyzerAdapter(Analyzer analyzer)
		{
			this.analyzer = analyzer;
		}

		protected override Lucene.Net.Analysis.TokenStreamComponents CreateComponents(string fieldName, TextReader reader)
		{
			return new Lucene.Net.Analysis.TokenStreamComponents(new TokenizerAdapter(analyzer, fieldName, reader));
		}
	}

	// Each Reset asks the analyzer for a new stream over the reader Lucene has set, and each
	// IncrementToken hands on the stream's next Token as term text and offsets.
	sealed class TokenizerAdapter : Lucene.Net.Analysis.Tokenizer
	{
		readonly Analyzer analyzer;
		readonly string fieldName;
		readonly ICharTermAttribute term;
		readonly IOffsetAttribute offset;
		TokenStream stream;

		internal TokenizerAdapter(Analyzer analyzer, string fieldName, TextReader reader)
			: base(reader)
		{
			this.analyzer = analyzer;
			this.fieldName = fieldName;
			term = AddAttribute<ICharTermAttribute>();
			offset = AddAttribute<IOffsetAttribute>();
		}

		public override void Reset()
		{
			base.Reset();
			stream = analyzer.TokenStream(fieldName, m_input);
		}

		public override bool IncrementToken()
		{
			ClearAttributes();
			Token token = stream.Next();
			if (token == null)
			{
				return false;
			}
			term.SetEmpty().Append(token.text);
			offset.SetOffset(CorrectOffset(token.start), CorrectOffset(token.end));
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && stream != null)
			{
				stream.Close();
				stream = null;
			}
			base.Dispose(disposing);
		}
	}
}

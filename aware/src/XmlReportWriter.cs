using com.renbeNor.aware.domainFacade;
using System;
using System.Collections;
using System.IO;
using System.Xml;

/// <summary>
/// Writes the report of a batch run: the search that the configuration filled, with its settings and
/// sources, its documents with their ratings and scores, its terms with their ratings, levels and scores, and
/// the names the configuration listed.
/// </summary>
public class XmlReportWriter
{
	private StreamWriter output;

	public XmlReportWriter(StreamWriter output)
	{
		this.output = output;
	}

	/// <summary>Writes the report and closes the output.</summary>
	public void GenerateReport(XmlSearchConfigReader reader, ulong searchUid)
	{
		XmlTextWriter xml = new XmlTextWriter(this.output);
		try
		{
			xml.Formatting = Formatting.Indented;
			xml.WriteStartDocument();
			xml.WriteStartElement("report");
			WriteSearch(xml, searchUid);
			WriteDocuments(xml, searchUid);
			WriteTerms(xml, searchUid);
			xml.WriteStartElement("listed");
			foreach (string name in reader.ListItems())
			{
				xml.WriteElementString("name", name);
			}
			xml.WriteEndElement();
			xml.WriteEndElement();
			xml.WriteEndDocument();
		}
		finally
		{
			xml.Close();
		}
	}

	private static void WriteSearch(XmlTextWriter xml, ulong searchUid)
	{
		DataFacade facade = DataFacade.GetInstance();
		SearchSettings settings = (SearchSettings)facade.GetSettings(searchUid);
		xml.WriteStartElement("search");
		xml.WriteAttributeString("name", facade.GetSearchName(searchUid));
		xml.WriteAttributeString("queries", XmlConvert.ToString(settings.GetNumQueries()));
		xml.WriteAttributeString("hits", XmlConvert.ToString(settings.GetNumHits()));
		xml.WriteAttributeString("ratio", XmlConvert.ToString(settings.GetRatioToScore()));
		foreach (object source in facade.GetSources(searchUid))
		{
			xml.WriteElementString("source", Convert.ToString(source));
		}
		xml.WriteEndElement();
	}

	/// <summary>The documents the search learns from, then the results of its runs.</summary>
	private static void WriteDocuments(XmlTextWriter xml, ulong searchUid)
	{
		DocumentService service = DocumentService.GetInstance();
		ArrayList documents = service.GetDocumentList(searchUid);
		Hashtable written = new Hashtable();
		xml.WriteStartElement("documents");
		foreach (FacadeDocument document in documents)
		{
			WriteDocument(xml, document, written);
		}
		foreach (FacadeDocument document in service.FindSearchResultDocuments(searchUid))
		{
			WriteDocument(xml, document, written);
		}
		xml.WriteEndElement();
	}

	private static void WriteDocument(XmlTextWriter xml, FacadeDocument document, Hashtable written)
	{
		if (written.ContainsKey(document.UID))
		{
			return;
		}
		written[document.UID] = document;
		xml.WriteStartElement("document");
		xml.WriteAttributeString("title", document.Title);
		xml.WriteAttributeString("location", document.SourceLocation.AbsoluteUri);
		xml.WriteAttributeString("rating", XmlConvert.ToString(document.DocumentRating));
		xml.WriteAttributeString("score", XmlConvert.ToString(document.Score));
		xml.WriteAttributeString("result", XmlConvert.ToString(document.IsSearchResult));
		xml.WriteEndElement();
	}

	private static void WriteTerms(XmlTextWriter xml, ulong searchUid)
	{
		TermIndex2 store = ((SearchQuery)IdentifiedObject.GetByUid(searchUid)).GetTermStore();
		xml.WriteStartElement("terms");
		foreach (TermManager.TermItem term in TermManager.GetInstance().GetTerms(searchUid))
		{
			xml.WriteStartElement("term");
			xml.WriteAttributeString("text", term.Text);
			xml.WriteAttributeString("rating", XmlConvert.ToString(term.Rating));
			xml.WriteAttributeString("level", XmlConvert.ToString(term.SystemLevel));
			xml.WriteAttributeString("score", XmlConvert.ToString(store.GetScore(term.Text).Score));
			xml.WriteEndElement();
		}
		xml.WriteEndElement();
	}
}

using Strings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Arsenal.Utils.DNA
{
	/// <summary>
	/// Writes a DNAData tree to an XML file and reads it back, with escaping that the read side
	/// undoes.
	/// </summary>
	public static class DNAParserXML
	{
		/// <summary>
		/// Write xml in files
		/// </summary>
		public static void WriteXML(DNAData xmlTag, string path)
		{
			XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
			xmlWriterSettings.Indent = true;
			xmlWriterSettings.Encoding = Encoding.GetEncoding(CultureInfo.GetCultureInfo(StringTable.Literal82()).TextInfo.ANSICodePage);
			// Creates any missing parent folders. A bare file name gives an empty directory name
			// here, and CreateDirectory throws on that.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// The writer is not in a using block, so an exception while writing leaves the file
			// handle open until finalization.
			XmlWriter xmlWriter = XmlWriter.Create(path, xmlWriterSettings);
			xmlWriter.WriteStartDocument();
			WrhiteXMLContent(xmlTag, xmlWriter);
			xmlWriter.WriteEndDocument();
			xmlWriter.Close();
		}

		/// <summary>
		/// Writes one element, then its attributes, then its children depth-first. Attributes must
		/// be written before any child element starts, or XmlWriter throws.
		/// </summary>
		public static void WrhiteXMLContent(DNAData xmlTag, XmlWriter objWriter)
		{
			// A tag name that parses as a number is not a valid XML name, so checkStringLanguage
			// prefixes it. removeStringLanguage strips the prefix again on read.
			objWriter.WriteStartElement(checkStringLanguage(xmlTag.Name));
			foreach (KeyValuePair<string, object> keyValuePair in xmlTag.DictAtt)
			{
				// A null attribute value is written as the marker Literal83. ReadXMLContent turns
				// that marker back into null, so a real value equal to the marker also reads back
				// as null.
				if (keyValuePair.Value == null)
				{
					objWriter.WriteAttributeString(keyValuePair.Key, StringTable.Literal83());
				}
				else
				{
					objWriter.WriteAttributeString(keyValuePair.Key, Convert.ToString(keyValuePair.Value, new CultureInfo("en")));
				}
			}
			foreach (DNAData child in xmlTag.LstChildrens)
			{
				WrhiteXMLContent(child, objWriter);
			}
			objWriter.WriteEndElement();
		}

		/// <summary>
		/// Returns the first element named initialTag, searched in document order. Returns null if
		/// the file is missing or no element has that name.
		/// </summary>
		public static DNAData ReadXML(string path, string initialTag)
		{
			DNAData result = null;
			if (File.Exists(path))
			{
				using (Stream stream = OpenFileUTF8(path))
				{
					XmlTextReader xmlTextReader = new XmlTextReader(stream);
					// Stops external DTDs and entities from being resolved while reading.
					xmlTextReader.XmlResolver = null;
					// Skips the declaration and other leading nodes up to the first element.
					while (xmlTextReader.Read() && xmlTextReader.NodeType != XmlNodeType.Element)
					{
					}
					do
					{
						// The match is on the raw name, so a numeric initialTag must be given with
						// its prefix.
						if (xmlTextReader.Name == initialTag)
						{
							result = ReadXMLContent(xmlTextReader);
							break;
						}
					}
					while (xmlTextReader.Read());
					xmlTextReader.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// Expects the reader to be on a start element. Consumes nodes through the matching end
		/// element and returns the subtree.
		/// </summary>
		public static DNAData ReadXMLContent(XmlReader objReader)
		{
			DNAData xmlTag = new DNAData(removeStringLanguage(objReader.Name));
			for (int i = 0; i < objReader.AttributeCount; i++)
			{
				// Attribute names are added with Add, so duplicates in one DNAData throw. XML
				// itself already forbids duplicate attributes.
				objReader.MoveToAttribute(i);
				if (objReader.Value == StringTable.Literal83())
				{
					xmlTag.DictAtt.Add(objReader.Name, null);
				}
				else
				{
					xmlTag.DictAtt.Add(objReader.Name, objReader.Value);
				}
			}
			// Moves back from the last attribute to the element so IsEmptyElement and Read work on
			// the element.
			objReader.MoveToElement();
			// An empty element such as <a/> has no end element, so reading on would consume its
			// siblings.
			if (!objReader.IsEmptyElement)
			{
				while (objReader.Read())
				{
					// Skips nodes whose Name equals Literal38, which is how text and whitespace
					// nodes are left out.
					if (objReader.Name != StringTable.Literal38())
					{
						// The end tag is matched by name ignoring case. A nested child with the
						// same name closes at its own level, because the recursive call consumes
						// its end tag.
						if (objReader.NodeType == XmlNodeType.EndElement && removeStringLanguage(objReader.Name).Equals(xmlTag.Name, StringComparison.CurrentCultureIgnoreCase))
						{
							break;
						}
						// Any other named node is read as a child. This includes end elements of
						// other names, so the input must be well formed.
						xmlTag.LstChildrens.Add(ReadXMLContent(objReader));
					}
				}
			}
			return xmlTag;
		}

		private static string removeStringLanguage(string xmlName)
		{
			if (xmlName.StartsWith(StringTable.Literal84()))
			{
				// Removes exactly the prefix length, leaving the original numeric name.
				xmlName = xmlName.Remove(0, StringTable.Literal84().Count());
			}
			return xmlName;
		}

		private static string checkStringLanguage(string xmlNode)
		{
			double number = 0.0;
			string prefix = StringTable.Literal38();
			// Any name that double.TryParse accepts gets the prefix. Whether it parses depends on
			// the current culture, for example "1,5".
			if (double.TryParse(xmlNode, out number))
			{
				prefix = StringTable.Literal84();
			}
			return prefix + xmlNode;
		}

		/// <summary>
		/// Reads the whole file as text in the Literal85 code page. It then re-encodes that text
		/// with Encoding.Default into memory so XmlTextReader gets a buffered stream. The whole
		/// file is held in memory twice.
		/// </summary>
		private static Stream OpenFileUTF8(string file)
		{
			string text = string.Empty;
			using (StreamReader streamReader = new StreamReader(file, Encoding.GetEncoding(CultureInfo.GetCultureInfo(StringTable.Literal85()).TextInfo.ANSICodePage)))
			{
				text = streamReader.ReadToEnd();
				streamReader.Close();
			}
			return new MemoryStream(Encoding.Default.GetBytes(text));
		}
	}
}

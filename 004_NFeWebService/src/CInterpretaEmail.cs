/*
 * Produces a filled-in e-mail file from a template .eml and an NFSe XML file. InterpretaEmail
 * copies the template to a temporary file and loads it through a CDO drop directory with
 * ProcuraMessage. It then fills each {xpath}...{/xpath} placeholder in subject, sender, recipient
 * and HTML body with InterpretaXPath, which evaluates the expression against the XML through a
 * generated XSLT. The result is saved to a new temporary .eml whose path is returned. Every
 * temporary name comes from GerarArquivoTemporario under the directory given to the constructor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Xsl;

class CInterpretaEmail {

	/// <summary>
	/// When non-empty, this is bound to the prefix Nfse in each generated stylesheet; when empty,
	/// Nfse: prefixes are stripped from the expressions instead.
	/// </summary>
	protected string m_sNamespace;
	protected string m_sDiretorioRaizTemp;

	public CInterpretaEmail(string sNamespace, string sDiretorioRaizTemp) {
		this.m_sNamespace = sNamespace;
		this.m_sDiretorioRaizTemp = sDiretorioRaizTemp;
	}

	public string InterpretaEmail(string sArquivoXMLNFSe, string sArquivoModeloEml) {
		String sArquivoEmlTemp = GerarArquivoTemporario(".eml");

        System.IO.File.Copy(sArquivoModeloEml, sArquivoEmlTemp, true);
        FileAttributes fa = System.IO.File.GetAttributes(sArquivoModeloEml);
        // The copy gets the template's attributes minus ReadOnly, so a read-only template still
        // yields a copy that File.Delete in the finally block can remove.
        fa = fa & ~FileAttributes.ReadOnly;
        System.IO.File.SetAttributes(sArquivoEmlTemp, fa);

		ADODB.Stream stream = null;
		try {
			string sDirectoryName = Path.GetDirectoryName(sArquivoEmlTemp);
			string sFileName = Path.GetFileName(sArquivoEmlTemp);

			// Verifica se o sMessage foi criado e gravado no disco
			CDO.IMessage messageModelo = ProcuraMessage(sDirectoryName, sArquivoEmlTemp);
			CDO.IMessage message = new CDO.MessageClass();

			message.Subject = InterpretaXPath(messageModelo.Subject, sArquivoXMLNFSe);
			message.From = InterpretaXPath(messageModelo.From, sArquivoXMLNFSe);
			message.To = InterpretaXPath(messageModelo.To, sArquivoXMLNFSe);
			message.AutoGenerateTextBody = true;
			message.HTMLBody = InterpretaXPath(messageModelo.HTMLBody, sArquivoXMLNFSe);

			// The NFSe XML file is deleted as soon as the four fields are filled, before the
			// result is saved, so the caller cannot reuse it after this call.
			File.Delete(sArquivoXMLNFSe);

			stream = new ADODB.Stream();
			String sParam = "";
			stream.Open(Type.Missing, ADODB.ConnectModeEnum.adModeUnknown, ADODB.StreamOpenOptionsEnum.adOpenStreamUnspecified, sParam, sParam);
			stream.Type = ADODB.StreamTypeEnum.adTypeText;
			// The message is serialized as iso-8859-1 text through the ADODB stream and then
			// written to a second temporary file, overwriting any file of that name.
			stream.Charset = "iso-8859-1";
			message.DataSource.SaveToObject(stream, "_Stream");

			string sArquivoRetorno = GerarArquivoTemporario(".eml");

			stream.SaveToFile(sArquivoRetorno, ADODB.SaveOptionsEnum.adSaveCreateOverWrite);

			return sArquivoRetorno;
		} finally {
			// Runs on success and on failure: it closes the stream if it was opened and removes
			// the template copy, while the returned file is left for the caller.
			if (stream != null) stream.Close();
			File.Delete(sArquivoEmlTemp);
		}
	}

	/// <summary>
	/// Repeats until no complete placeholder remains. Example: for "Nota
	/// {xpath}Nfse:Numero{/xpath}" the start is 5 and the end tag is at 23, so iComprimentoCampo is
	/// 18. The expression is Substring(12, 11) = "Nfse:Numero", and the text to replace is
	/// Substring(5, 26), the whole placeholder.
	/// </summary>
	protected string InterpretaXPath(string Text, string sArquivoXMLNFSe) {
		do {
			const string sTagXPathInicio = "{xpath}";
			const string sTagXPathFim = "{/xpath}";

			bool bNamespace = !String.IsNullOrEmpty(m_sNamespace);

			int iTagXPathInicio = Text.IndexOf(sTagXPathInicio, 0);

			if (iTagXPathInicio == -1) break;

			int iComprimentoCampo = Text.IndexOf(sTagXPathFim, iTagXPathInicio) - iTagXPathInicio;

			// A start tag with no later end tag makes IndexOf return -1, giving a negative length;
			// the loop then ends and that text is left as it is.
			if (iComprimentoCampo < 0) break;

			String sTextoTransformacao = Text.Substring(sTagXPathInicio.Length + iTagXPathInicio, iComprimentoCampo - sTagXPathInicio.Length);
			String sTextoInterpretado = Text.Substring(iTagXPathInicio, sTagXPathFim.Length + iComprimentoCampo);

			if (!bNamespace) {
				sTextoTransformacao = sTextoTransformacao.Replace("Nfse:", "");
			}
			String xsl = String.Empty;
			xsl = xsl + "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";

			String sTemNamespace;

			if (bNamespace) {
				sTemNamespace = "xmlns:Nfse=\"" + m_sNamespace + "\"";
			} else {
				sTemNamespace = "";
			}
			xsl = xsl + String.Format("<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" {0} >", sTemNamespace);
			xsl = xsl + "<xsl:output method=\"text\"/>";
			xsl = xsl + "<xsl:template match=\"/\">";
			// The expression sits inside a double-quoted select attribute, so it cannot contain a
			// double quote itself. With text output, value-of yields the string value of the first
			// matching node, or an empty string when nothing matches.
			xsl = xsl + String.Format("<xsl:value-of select=\"{0}\" />", sTextoTransformacao);
			xsl = xsl + "</xsl:template></xsl:stylesheet>";

            System.Xml.XmlTextReader xmlTextReader = new System.Xml.XmlTextReader(new System.IO.StringReader(xsl));

            System.Xml.Xsl.XslCompiledTransform xslt = new System.Xml.Xsl.XslCompiledTransform();
            xslt.Load(xmlTextReader);

			StringWriter textWriter = new StringWriter();
			// The XML file is read from disk once for each distinct placeholder.
			xslt.Transform(sArquivoXMLNFSe, new XsltArgumentList(), textWriter);
            String sValor = textWriter.ToString();
			Trace.WriteLine(String.Format("{0} - {1}", sTextoTransformacao, sValor));
			// Every occurrence of this exact placeholder is replaced at once, so a repeated field
			// is evaluated only one time.
			Text = Text.Replace(sTextoInterpretado, sValor);
		} while (true);

		return Text;
	}

	protected CDO.IMessage ProcuraMessage(String DirectoryName, String File) {
		CDO.IDropDirectory dropDirectory = new CDO.DropDirectoryClass();
		CDO.IMessages messages = dropDirectory.GetMessages(DirectoryName);
		foreach (CDO.IMessage message in messages) {
			Trace.WriteLine(messages.get_FileName(message));
			if (messages.get_FileName(message) == File) return message;
		}
		// Reached when no message in the directory has the requested file name.
		throw new CNFSAUTOException("Não foi possível abrir o arquivo modelo", -2147024894);
	}

	protected string GerarArquivoTemporario(string Extension) {
		string filename;
		Guid guid = System.Guid.NewGuid();
		// The upper-case GUID without hyphens gives 32 hex characters. The extension is appended
		// as given, so it must include its dot.
		filename = guid.ToString().ToUpper().Replace("-", "") + Extension;
		return System.IO.Path.Combine(this.m_sDiretorioRaizTemp, filename);
	}
}

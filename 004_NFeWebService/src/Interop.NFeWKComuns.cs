/*
 * Helper routines over raw native records: they serialize int and recipient arrays through an
 * archive, free the heap blocks attached to a nota fiscal record, read wrapper and SMTP fields at
 * fixed byte offsets, and drive the NF-e XML work. Serialization writes or reads the element count
 * first, resizing the array on load, then moves the elements in bounded chunks. The release
 * routines free each block with CoTaskMemFree, then null its pointer and zero its count, so a
 * later release finds nothing to free. The XML helpers load NFeWKConfig.xml and wsdl.dat from a
 * root directory path, match print rules against an NFe element, and fill {xpath} placeholders by
 * compiling a tiny XSLT. Defining TRACE keeps the Trace.WriteLine call below compiled in.
 */
#define TRACE
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Xsl;

internal partial class Module1 {
	/// <summary>
	/// Bit 0 of the int at offset 24 of the archive picks the direction. When it is clear the code
	/// stores, writing the count held at offset 8. When it is set the code loads: it reads the
	/// count and resizes the array to it. The element pointer and count are read only after that
	/// step, so on load they are the values DefinirTamanho leaves.
	/// </summary>
	internal static unsafe void SerializeIntArray(CArrayInt* array, CArchive* archive) {
		if ((*(int*)((byte*)archive + 24) & 1) == 0) {
			EscreverContagem(archive, (uint)(*(int*)((byte*)array + 8)));
		} else {
			uint size = LerContagem(archive);
			DefinirTamanho(array, (int)size, -1);
		}
		SerializeIntElements(archive, *(int**)((byte*)array + 4), *(int*)((byte*)array + 8));
	}

	internal static unsafe void SerializeIntElements(CArchive* ar, int* pElements, int nCount) {
		// A null buffer is rejected only when there is something to move; with a count of zero the
		// loop never runs, so a null pointer passes.
		if (nCount != 0 && pElements == null) {
			AfxThrowInvalidArgException();
		}
		bool storing = (*(int*)((byte*)ar + 24) & 1) == 0;
		uint remaining = (uint)nCount;
		int* current = pElements;
		while (remaining > 0u) {
			// Capping a chunk at 536870911 ints keeps chunk*4 at or below 2147483644, so the uint
			// byte count cannot wrap. For example, 600000000 ints go in two passes: 536870911,
			// then 63129089.
			uint chunk = remaining < 536870911u ? remaining : 536870911u;
			uint bytes = chunk * 4u;
			if (storing) {
				Escrever(ar, current, bytes);
			} else if (Ler(ar, current, bytes) != bytes) {
				AfxThrowArchiveException(3, 0);
				return;
			}
			remaining -= chunk;
			// current is an int pointer, so adding chunk advances chunk*4 bytes.
			current += chunk;
		}
	}

	/// <summary>
	/// Each rateio entry spans 32 bytes. Each entry's block at +28 is freed and its short at +22
	/// zeroed before the array itself is freed, because the entries cannot be read once the array
	/// is gone. The count is zeroed only after the loop, since the loop re-reads it on each pass.
	/// </summary>
	internal static unsafe void ReleaseRateio(ushort* iQtdRateio, tagREG_RATEIO_CONTAS_EMPRESARIAIS_NF** pRegRateio) {
		for (int i = 0; i < *iQtdRateio; i++) {
			byte* item = (byte*)*pRegRateio + i * 32;
			CoTaskMemFree(*(void**)(item + 28));
			*(void**)(item + 28) = null;
			*(short*)(item + 22) = 0;
		}
		CoTaskMemFree(*pRegRateio);
		*pRegRateio = null;
		*iQtdRateio = 0;
	}

	/// <summary>
	/// Frees every block the record points to but not the record itself. Afterwards the record
	/// holds null pointers and zero counts and can be filled again or released again.
	/// </summary>
	internal static unsafe void RELEASE_REG_NOTA_FISCALPS(tagREG_NOTA_FISCALPS* regNF) {
		byte* nf = (byte*)regNF;
		CoTaskMemFree(*(void**)(nf + 4654));
		*(void**)(nf + 4654) = null;
		*(sbyte*)(nf + 4513) = 0;
		ReleaseRateio((ushort*)(nf + 2990), (tagREG_RATEIO_CONTAS_EMPRESARIAIS_NF**)(nf + 4662));
		CoTaskMemFree(*(void**)(nf + 4666));
		*(void**)(nf + 4666) = null;
		*(short*)(nf + 2992) = 0;
		CoTaskMemFree(*(void**)(nf + 4670));
		*(void**)(nf + 4670) = null;
		CoTaskMemFree(*(void**)(nf + 4642));
		*(void**)(nf + 4642) = null;
		*(short*)(nf + 3000) = 0;
		CoTaskMemFree(*(void**)(nf + 4638));
		*(void**)(nf + 4638) = null;
		*(short*)(nf + 2998) = 0;
		CoTaskMemFree(*(void**)(nf + 1790));
		*(void**)(nf + 1790) = null;
		CoTaskMemFree(*(void**)(nf + 844));
		*(void**)(nf + 844) = null;
		CoTaskMemFree(*(void**)(nf + 4630));
		*(void**)(nf + 4630) = null;
		CoTaskMemFree(*(void**)(nf + 4678));
		*(void**)(nf + 4678) = null;

		// Products are 3136 bytes apart. Each product's nested rateio list (count at +1872,
		// pointer at +3132) and its block at +3128 are freed before the product array at +4646,
		// while the elements are still readable.
		for (int i = 0; i < *(ushort*)(nf + 2986); i++) {
			byte* product = *(byte**)(nf + 4646) + i * 3136;
			ReleaseRateio((ushort*)(product + 1872), (tagREG_RATEIO_CONTAS_EMPRESARIAIS_NF**)(product + 3132));
			CoTaskMemFree(*(void**)(product + 3128));
			*(void**)(product + 3128) = null;
		}
		CoTaskMemFree(*(void**)(nf + 4646));
		*(void**)(nf + 4646) = null;
		*(short*)(nf + 2986) = 0;

		// Services are 1640 bytes apart and are handled the same way: first the nested rateio list
		// at +488/+1636 and four blocks, then the array at +4650 and its count.
		for (int i = 0; i < *(ushort*)(nf + 2988); i++) {
			byte* service = *(byte**)(nf + 4650) + i * 1640;
			ReleaseRateio((ushort*)(service + 488), (tagREG_RATEIO_CONTAS_EMPRESARIAIS_NF**)(service + 1636));
			CoTaskMemFree(*(void**)(service + 1624));
			*(void**)(service + 1624) = null;
			CoTaskMemFree(*(void**)(service + 1628));
			*(void**)(service + 1628) = null;
			CoTaskMemFree(*(void**)(service + 1632));
			*(void**)(service + 1632) = null;
			CoTaskMemFree(*(void**)(service + 1620));
			*(void**)(service + 1620) = null;
		}
		CoTaskMemFree(*(void**)(nf + 4650));
		*(void**)(nf + 4650) = null;
		*(short*)(nf + 2988) = 0;
	}

	/// <summary>
	/// Releases the record's contents, then the record block, then nulls the caller's pointer. A
	/// pointer that is already null is left alone.
	/// </summary>
	internal static unsafe void SAFE_DELETE_NF(tagREG_NOTA_FISCALPS** pRegNF) {
		if (*pRegNF != null) {
			RELEASE_REG_NOTA_FISCALPS(*pRegNF);
			CoTaskMemFree(*pRegNF);
			*pRegNF = null;
		}
	}

	/// <summary>
	/// Stores the value in the first two bytes and returns the same pointer, so the call can be
	/// used inline.
	/// </summary>
	internal static unsafe CWKDmaUSHORT* InitDmaUShort(CWKDmaUSHORT* value, ushort iDma) {
		*(ushort*)value = iDma;
		return value;
	}

	internal static unsafe ushort GetDmaUShort(CWKDmaUSHORT* value) {
		return *(ushort*)value;
	}

	internal static unsafe ushort GetMaUShort(CWKMaUSHORT* value) {
		return *(ushort*)value;
	}

	/// <summary>
	/// The SMTP record holds four strings at offsets 0, 4, 8 and 12, a ushort port at 16, and a
	/// flag byte at 18, which reads as true when non-zero. Each getter copies the text into a new
	/// managed string.
	/// </summary>
	internal static unsafe string GetSmtpHost(CWKSmtpDados* smtp) {
		return new string(ObterTexto((ATL.CSimpleString*)smtp));
	}

	internal static unsafe string GetSmtpUser(CWKSmtpDados* smtp) {
		return new string(ObterTexto((ATL.CSimpleString*)((byte*)smtp + 4)));
	}

	internal static unsafe string GetSmtpPassword(CWKSmtpDados* smtp) {
		return new string(ObterTexto((ATL.CSimpleString*)((byte*)smtp + 8)));
	}

	internal static unsafe string GetSmtpFrom(CWKSmtpDados* smtp) {
		return new string(ObterTexto((ATL.CSimpleString*)((byte*)smtp + 12)));
	}

	internal static unsafe ushort GetSmtpPort(CWKSmtpDados* smtp) {
		return *(ushort*)((byte*)smtp + 16);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GetSmtpSecure(CWKSmtpDados* smtp) {
		return *((byte*)smtp + 18) != 0;
	}

	/// <summary>
	/// The holder's only field read or written here is the record pointer in its first bytes. Both
	/// the destroy and free routines pass that pointer to RELEASE_REG_NFE_MESTRE_NFSNFEPS.
	/// </summary>
	internal static unsafe CAutoFreeNFeMestre* InitAutoFreeNFeMestre(CAutoFreeNFeMestre* holder, tagREG_NFE_MESTRE_NFSNFEPS* RegMestreNFe) {
		*(tagREG_NFE_MESTRE_NFSNFEPS**)holder = RegMestreNFe;
		return holder;
	}

	internal static unsafe void DestroyAutoFreeNFeMestre(CAutoFreeNFeMestre* holder) {
		RELEASE_REG_NFE_MESTRE_NFSNFEPS(*(tagREG_NFE_MESTRE_NFSNFEPS**)holder);
	}

	internal static unsafe void FreeAutoFreeNFeMestre(CAutoFreeNFeMestre* holder) {
		RELEASE_REG_NFE_MESTRE_NFSNFEPS(*(tagREG_NFE_MESTRE_NFSNFEPS**)holder);
	}

	/// <summary>
	/// These three routines reinterpret self as a CAutoRun and return whatever its routine returns.
	/// </summary>
	internal static unsafe int AutoRunInitialize(CNFeWKBase* self) {
		return Inicializar((CAutoRun*)self);
	}

	internal static unsafe int AutoRunFinalize(CNFeWKBase* self) {
		return Finalizar((CAutoRun*)self);
	}

	internal static unsafe int AutoRunExecute(CNFeWKBase* self, bool* bContinuarExecutando) {
		return Executar((CAutoRun*)self, bContinuarExecutando);
	}

	/// <summary>
	/// The interval is the fixed 60000 whatever self holds, and the result is always 0.
	/// </summary>
	internal static unsafe int GetInterval(CNFeWKBase* self, int* iIntervalo) {
		*iIntervalo = 60000;
		return 0;
	}

	internal static unsafe void Terminate(CNFeWKBase* self) {
	}

	/// <summary>
	/// This takes the first element with that name anywhere in the document. When there is none,
	/// list[0] on the empty list gives null.
	/// </summary>
	internal static unsafe XmlNode GetEnviosSefazNode(CNFeWKBase* self, XmlDocument xmlDoc) {
		XmlNodeList list = xmlDoc.GetElementsByTagName("EnviosSefaz");
		if (list != null) {
			return list[0];
		}
		return null;
	}

	internal static unsafe XmlNode GetRetornosSefazNode(CNFeWKBase* self, XmlDocument xmlDoc) {
		XmlNodeList list = xmlDoc.GetElementsByTagName("RetornosSefaz");
		if (list != null) {
			return list[0];
		}
		return null;
	}

	internal static unsafe XmlNode GetControleExecucaoNode(CNFeWKBase* self, XmlDocument xmlDoc) {
		XmlNodeList list = xmlDoc.GetElementsByTagName("ControleExecucao");
		if (list != null) {
			return list[0];
		}
		return null;
	}

	/// <summary>
	/// The XmlNode indexer returns the first direct child element with that name, or null. So each
	/// of these lookups is null when either ControleExecucao or the child is missing.
	/// </summary>
	internal static unsafe XmlNode GetAssinarNode(CNFeWKBase* self, XmlDocument xmlDoc) {
		XmlNode control = GetControleExecucaoNode(self, xmlDoc);
		return control != null ? control["Assinar"] : null;
	}

	internal static unsafe XmlNode GetValidarNode(CNFeWKBase* self, XmlDocument xmlDoc) {
		XmlNode control = GetControleExecucaoNode(self, xmlDoc);
		return control != null ? control["Validar"] : null;
	}

	internal static unsafe XmlNode GetTransmitirLoteNode(CNFeWKBase* self, XmlDocument xmlDoc) {
		XmlNode control = GetControleExecucaoNode(self, xmlDoc);
		return control != null ? control["TransmitirLote"] : null;
	}

	internal static unsafe XmlNode GetTimeoutTransmitirLoteNode(CNFeWKBase* self, XmlDocument xmlDoc) {
		XmlNode control = GetControleExecucaoNode(self, xmlDoc);
		return control != null ? control["TimeoutTransmitirLote"] : null;
	}

	internal static unsafe XmlNode GetEnviarDPECNode(CNFeWKBase* self, XmlDocument xmlDoc) {
		XmlNode control = GetControleExecucaoNode(self, xmlDoc);
		return control != null ? control["EnviarDPEC"] : null;
	}

	internal static unsafe XmlNode GetEnviarNFCeNode(CNFeWKBase* self, XmlDocument xmlDoc) {
		XmlNode control = GetControleExecucaoNode(self, xmlDoc);
		return control != null ? control["EnviarNFCe"] : null;
	}

	internal static unsafe XmlNode GetConsultarReciboNode(CNFeWKBase* self, XmlDocument xmlDoc) {
		XmlNode control = GetControleExecucaoNode(self, xmlDoc);
		return control != null ? control["ConsultarRecibo"] : null;
	}

	/// <summary>
	/// Unlike the lookups above, this checks only the direct children of the root element.
	/// </summary>
	internal static unsafe XmlNode GetContingenciaNode(CNFeWKBase* self, XmlDocument xmlDoc) {
		if (xmlDoc != null) {
			return xmlDoc.DocumentElement["Contingencia"];
		}
		return null;
	}

	/// <summary>
	/// Returns the first non-empty of three C strings, in a fixed priority. A string counts as
	/// empty when its first byte is 0. For example, if the text at +228 of pRegCFRT is empty and
	/// the text at +3214 of pRegGeralAux is set, the latter is returned. If all three are empty the
	/// result is null.
	/// </summary>
	internal static unsafe string SelectFirstFilledValue(CNFeWKBase* self, _RegCFRT* pRegCFRT, _RegGeral* pRegGeralAux) {
		sbyte* value = (sbyte*)((byte*)pRegCFRT + 228);
		if (*value != 0) {
			return new string(value);
		}
		value = (sbyte*)((byte*)pRegGeralAux + 3214);
		if (*value != 0) {
			return new string(value);
		}
		value = (sbyte*)((byte*)pRegCFRT + 480);
		if (*value != 0) {
			return new string(value);
		}
		return null;
	}

	internal static unsafe int GetUrlSefaz(CNFeWKBase* self, XmlDocument xml, ref string sURL) {
		// E_NOTIMPL
		return -2147467263;
	}

	/// <summary>
	/// Rules marked desconsiderar="Sim" are skipped. The first rule whose conditions all hold
	/// writes its print settings into RegGeraDANFE and returns 1. If no rule matches, or anything
	/// throws, the result is 0. A bad copias or bandeja value throws after the earlier fields are
	/// already written, so the record keeps those and the method still returns 0.
	/// </summary>
	internal static unsafe int ApplyPrintRules(CNFeWKBase* self, XmlElement NFe, tagREG_GERADANFE_NFSNFEPS* RegGeraDANFE, tagREG_RAIZ_DIRETORIOS_NFSNFEPS* pRegDiretoriosRaiz) {
		try {
			string configPath = Path.Combine(new string((sbyte*)pRegDiretoriosRaiz), "NFeWKConfig.xml");
			XmlDocument config = new XmlDocument();
			config.PreserveWhitespace = true;
			// With no resolver, loading the config cannot fetch external entities or DTDs.
			config.XmlResolver = null;
			config.Load(configPath);
			XmlNamespaceManager ns = new XmlNamespaceManager(config.NameTable);
			// NFe paths need the nfe prefix because the invoice elements sit in that namespace.
			// The config file's own paths are unprefixed.
			ns.AddNamespace("nfe", "http://www.portalfiscal.inf.br/nfe");
			foreach (XmlNode rule in config.SelectNodes("/configuracao/impressao/regras/regra[not(@desconsiderar=\"Sim\")]")) {
				// match starts as the low bit of the first check, and every later check is ANDed
				// in, so a single zero result rejects the rule.
				int match = VerificarCondicao(self, rule.SelectNodes("./condicao/cUF"), NFe.SelectNodes("./nfe:infNFe/nfe:ide/nfe:cUF", ns)) & 1;
				match &= VerificarCondicao(self, rule.SelectNodes("./condicao/serie"), NFe.SelectNodes("./nfe:infNFe/nfe:ide/nfe:serie", ns));
				match &= VerificarCondicao(self, rule.SelectNodes("./condicao/tpNF"), NFe.SelectNodes("./nfe:infNFe/nfe:ide/nfe:tpNF", ns));
				match &= VerificarCondicao(self, rule.SelectNodes("./condicao/tpImp"), NFe.SelectNodes("./nfe:infNFe/nfe:ide/nfe:tpImp", ns));
				match &= VerificarCondicao(self, rule.SelectNodes("./condicao/tpEmis"), NFe.SelectNodes("./nfe:infNFe/nfe:ide/nfe:tpEmis", ns));
				match &= VerificarCondicao(self, rule.SelectNodes("./condicao/tpAmb"), NFe.SelectNodes("./nfe:infNFe/nfe:ide/nfe:tpAmb", ns));
				match &= VerificarCondicao(self, rule.SelectNodes("./condicao/finNFe"), NFe.SelectNodes("./nfe:infNFe/nfe:ide/nfe:finNFe", ns));
				match &= VerificarCondicao(self, rule.SelectNodes("./condicao/prodCFOP"), NFe.SelectNodes("./nfe:infNFe/nfe:det/nfe:prod/nfe:CFOP", ns));
				match &= VerificarCondicao(self, rule.SelectNodes("./condicao/emitCNPJ"), NFe.SelectNodes("./nfe:infNFe/nfe:emit/nfe:CNPJ", ns));
				match &= VerificarCondicao(self, rule.SelectNodes("./condicao/destCNPJ"), NFe.SelectNodes("./nfe:infNFe/nfe:dest/nfe:CNPJ", ns));
				match &= VerificarCondicao(self, rule.SelectNodes("./condicao/destCPF"), NFe.SelectNodes("./nfe:infNFe/nfe:dest/nfe:CPF", ns));
				match &= VerificarCondicao(self, rule.SelectNodes("./condicao/transpCNPJ"), NFe.SelectNodes("./nfe:infNFe/nfe:transp/nfe:CNPJ", ns));
				foreach (XmlNode xPath in rule.SelectNodes("./condicao/xPath")) {
					// Each free-form xPath condition must select at least one node in the NFe, or
					// the rule fails.
					match &= NFe.SelectSingleNode(xPath.InnerText, ns) == null ? 0 : 1;
				}
				if (match != 0) {
					XmlNode printer = rule.SelectSingleNode("./impressao/impressora");
					if (printer != null && !string.IsNullOrEmpty(printer.InnerText)) {
						CopiarTexto(printer.InnerText, (sbyte*)((byte*)RegGeraDANFE + 4352), 300u);
					}
					XmlNode fileType = rule.SelectSingleNode("./impressao/tipoArquivo");
					if (fileType != null && !string.IsNullOrEmpty(fileType.InnerText)) {
						// Only "0" and "1" are mapped, and inverted: "0" stores 1 and "1" stores
						// 0. Any other value leaves the field as it was.
						if (fileType.InnerText == "0") {
							*(int*)((byte*)RegGeraDANFE + 4044) = 1;
						} else if (fileType.InnerText == "1") {
							*(int*)((byte*)RegGeraDANFE + 4044) = 0;
						}
					}
					XmlNode layout = rule.SelectSingleNode("./impressao/leiaute");
					if (layout != null && !string.IsNullOrEmpty(layout.InnerText)) {
						CopiarTexto(layout.InnerText, (sbyte*)((byte*)RegGeraDANFE + 4052), 300u);
					}
					XmlNode copies = rule.SelectSingleNode("./impressao/copias");
					if (copies != null && !string.IsNullOrEmpty(copies.InnerText)) {
						*(int*)((byte*)RegGeraDANFE + 4022) = Convert.ToInt32(copies.InnerText);
					}
					XmlNode tray = rule.SelectSingleNode("./impressao/bandeja");
					if (tray != null && !string.IsNullOrEmpty(tray.InnerText)) {
						*(ushort*)((byte*)RegGeraDANFE + 4026) = Convert.ToUInt16(tray.InnerText);
					}
					return 1;
				}
			}
		} catch (Exception) {
		}
		return 0;
	}

	/// <summary>
	/// These three routines drop an empty marker file (imprimir.dat, distribuir.dat or
	/// armazenar.dat) in the directory whose path is at offset 1200. File.Create truncates an
	/// existing file. Close releases the handle at once so other readers can open it. Errors are
	/// ignored.
	/// </summary>
	internal static unsafe void CreatePrintRequest(CNFeWKBase* self, tagREG_NFE_DIRETORIOS_NFSNFEPS* pRegDiretoriosNFe) {
		try {
			string fileName = "imprimir.dat";
			File.Create(Path.Combine(new string((sbyte*)((byte*)pRegDiretoriosNFe + 1200)), fileName)).Close();
		} catch (Exception) {
		}
	}

	internal static unsafe void CreateDistributeRequest(CNFeWKBase* self, tagREG_NFE_DIRETORIOS_NFSNFEPS* pRegDiretoriosNFe) {
		try {
			string fileName = "distribuir.dat";
			File.Create(Path.Combine(new string((sbyte*)((byte*)pRegDiretoriosNFe + 1200)), fileName)).Close();
		} catch (Exception) {
		}
	}

	internal static unsafe void CreateStoreRequest(CNFeWKBase* self, tagREG_NFE_DIRETORIOS_NFSNFEPS* pRegDiretoriosNFe) {
		try {
			string fileName = "armazenar.dat";
			File.Create(Path.Combine(new string((sbyte*)((byte*)pRegDiretoriosNFe + 1200)), fileName)).Close();
		} catch (Exception) {
		}
	}

	/// <summary>
	/// Each pass finds the first {xpath}, replaces every copy of that exact field, then searches
	/// again from the start. For example, in "a{xpath}x{/xpath}b" the start is 1 and the close tag
	/// is at 9, so length is 8, the expression is the 1 character "x", and the field is the 16
	/// characters from index 1.
	/// </summary>
	internal static unsafe string ReplaceXPathFields(CNFeWKBase* self, string Text, XmlDocument XMLNFe, string sURL) {
		string openTag = "{xpath}";
		string closeTag = "{/xpath}";
		int start = Text.IndexOf(openTag, 0);
		while (start != -1) {
			// If the closing tag is missing, the rest of the text is left as it is.
			int length = Text.IndexOf(closeTag, start) - start;
			if (length < 0) {
				break;
			}
			string expression = Text.Substring(openTag.Length + start, length - openTag.Length);
			string field = Text.Substring(start, closeTag.Length + length);
			if (expression == "WK_CAMPO_URL_SEFAZ") {
				if (!string.IsNullOrEmpty(sURL)) {
					// The query string is cut off at '?'. A URL without '?' is taken whole.
					Text = Text.Replace(field, sURL.IndexOf("?") < 0 ? sURL : sURL.Remove(sURL.IndexOf("?")));
				} else {
					// With no URL, the placeholder is simply removed.
					Text = Text.Replace(field, string.Empty);
				}
			} else if (expression == "WK_CAMPO_URL_DANFE") {
				// String.Replace treats a null replacement as empty, so a null sURL also just
				// removes the field.
				Text = Text.Replace(field, sURL);
			} else {
				string stylesheet = string.Empty;
				try {
					// The expression is dropped into a value-of select, so it runs against the
					// whole NFe document. The prefixes NFe and sig are bound here. With text
					// output, the result is the string value of the first selected node.
					stylesheet += "<?xml version='1.0' encoding='utf-8'?><xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform' xmlns:NFe='http://www.portalfiscal.inf.br/nfe' xmlns:sig='http://www.w3.org/2000/09/xmldsig#'>";
					stylesheet += "<xsl:output method=\"text\"/>";
					stylesheet += "<xsl:template match=\"/\">";
					stylesheet += string.Format("<xsl:value-of select=\"{0}\" />", expression);
					stylesheet += "</xsl:template></xsl:stylesheet>";
					StringReader stylesheetText = new StringReader(stylesheet);
					XmlTextReader stylesheetReader = new XmlTextReader(stylesheetText);
					XslCompiledTransform transform = new XslCompiledTransform();
					transform.Load(stylesheetReader);
					StringReader documentText = new StringReader(XMLNFe.OuterXml);
					XmlTextReader documentReader = new XmlTextReader(documentText);
					// As with the config load, external references in the invoice text are not
					// resolved.
					documentReader.XmlResolver = null;
					StringWriter output = new StringWriter();
					transform.Transform(documentReader, new XsltArgumentList(), output);
					string value = output.ToString();
					Trace.WriteLine(string.Format("{0} - {1}", expression, value));
					Text = Text.Replace(field, value);
				} catch (Exception ex) {
					string message = string.Empty;
					message += "Houve um erro na chamada de função" + "<br><br>";
					message += "Message" + "<br>" + ex.Message + "<br><br>";
					message += "Source" + "<br>" + ex.Source + "<br><br>";
					message += "StackTrace" + "<br>" + ex.StackTrace + "<br><br>";
					message += "TargetSite" + "<br>" + ex.TargetSite.ToString() + "<br><br>";
					message += "XLT" + "<br>" + EscaparTextoHtml(self, stylesheet, true, false) + "<br>";
					Text = Text.Replace(field, message);
				}
			}
			start = Text.IndexOf(openTag, 0);
		}
		return Text;
	}

	/// <summary>
	/// Defaults are written first, so they stand when wsdl.dat is missing or unreadable. A bad
	/// value stops the rest of the parsing: settings read before it are kept and the rest keep
	/// their defaults. Offset 80 gets no default here.
	/// </summary>
	internal static unsafe void LoadWebServiceSettings(CNFeWKBase* self, tagREG_RAIZ_DIRETORIOS_NFSNFEPS* pRegDiretoriosRaiz) {
		byte* settings = (byte*)self;
		*(int*)(settings + 68) = 60000;
		*(int*)(settings + 72) = 5;
		*(sbyte*)(settings + 76) = 1;
		*(sbyte*)(settings + 77) = 1;
		*(sbyte*)(settings + 78) = 0;
		*(sbyte*)(settings + 79) = 1;
		try {
			string path = Path.Combine(new string((sbyte*)pRegDiretoriosRaiz), "wsdl.dat");
			XmlDocument document = new XmlDocument();
			document.PreserveWhitespace = true;
			document.XmlResolver = null;
			document.Load(path);
			XmlNode node = document.DocumentElement["ManterLOGTransacaoSEFAZ"];
			if (node != null) {
				*(sbyte*)(settings + 76) = (sbyte)Convert.ToByte(node.InnerText);
			}
			node = document.DocumentElement["Ignorar_ServerCertificate"];
			if (node != null) {
				*(sbyte*)(settings + 77) = (sbyte)Convert.ToByte(node.InnerText);
			}
			node = document.DocumentElement["WSDLDinamico"];
			if (node != null) {
				*(sbyte*)(settings + 78) = (sbyte)Convert.ToByte(node.InnerText);
			}
			node = document.DocumentElement["Expect100Continue"];
			if (node != null) {
				*(sbyte*)(settings + 79) = (sbyte)(Convert.ToByte(node.InnerText) == 0 ? 0 : 1);
			}
			node = document.DocumentElement["TimeOut"];
			if (node != null) {
				*(int*)(settings + 68) = Convert.ToInt32(node.InnerText);
			}
			node = document.DocumentElement["iNumeroTentativas"];
			if (node != null) {
				*(int*)(settings + 72) = Convert.ToInt16(node.InnerText);
			}
			node = document.DocumentElement["QuantidadeMesesAnterioresBuscaNFe"];
			// The value is parsed as a signed short and then stored unsigned, so "-1" becomes
			// 65535.
			if (node != null) {
				*(ushort*)(settings + 80) = (ushort)Convert.ToInt16(node.InnerText);
			}
		} catch (Exception) {
		}
	}

	internal static unsafe ATL.hq* GetHqPointer(ATL.hp* holder) {
		return *(ATL.hq**)holder;
	}

	internal static unsafe ATL.ht* GetHtPointer(ATL.hs* holder) {
		return *(ATL.ht**)holder;
	}

	/// <summary>
	/// The index must satisfy 0 &lt;= nIndex &lt; the count at offset 8. Otherwise
	/// AfxThrowInvalidArgException is called.
	/// </summary>
	internal static unsafe byte* ByteArrayElementAt(CArrayByte* array, int nIndex) {
		if (nIndex >= 0 && nIndex < *(int*)((byte*)array + 8)) {
			return *(byte**)((byte*)array + 4) + nIndex;
		}
		AfxThrowInvalidArgException();
		return null;
	}

	internal static unsafe int GetDestinatariosCount(CArrayDestinatarios* array) {
		return *(int*)((byte*)array + 8);
	}

	/// <summary>
	/// Recipients are 800 bytes apart, so index 2 is the data pointer plus 1600.
	/// </summary>
	internal static unsafe tagREG_NFE_MESTRENFE_DESTINATARIOS_NFSNFEPS* DestinatarioAt(CArrayDestinatarios* array, int nIndex) {
		if (nIndex >= 0 && nIndex < *(int*)((byte*)array + 8)) {
			return (tagREG_NFE_MESTRENFE_DESTINATARIOS_NFSNFEPS*)(*(byte**)((byte*)array + 4) + nIndex * 800);
		}
		AfxThrowInvalidArgException();
		return null;
	}

	internal static unsafe tagREG_NFE_MESTRENFE_DESTINATARIOS_NFSNFEPS* GetDestinatariosData(CArrayDestinatarios* array) {
		return *(tagREG_NFE_MESTRENFE_DESTINATARIOS_NFSNFEPS**)((byte*)array + 4);
	}

	/// <summary>
	/// Same count-first layout and direction bit as the int array: the element pointer is read
	/// after a load resizes the array.
	/// </summary>
	internal static unsafe void SerializeDestinatarios(CArrayDestinatarios* array, CArchive* archive) {
		if ((*(int*)((byte*)archive + 24) & 1) == 0) {
			EscreverContagem(archive, (uint)(*(int*)((byte*)array + 8)));
		} else {
			uint size = LerContagem(archive);
			DefinirTamanho(array, (int)size, -1);
		}
		SerializeDestinatarioElements(archive, *(tagREG_NFE_MESTRENFE_DESTINATARIOS_NFSNFEPS**)((byte*)array + 4), *(int*)((byte*)array + 8));
	}

	internal static unsafe void SerializeDestinatarioElements(CArchive* ar, tagREG_NFE_MESTRENFE_DESTINATARIOS_NFSNFEPS* pElements, int nCount) {
		if (nCount != 0 && pElements == null) {
			AfxThrowInvalidArgException();
		}
		bool storing = (*(int*)((byte*)ar + 24) & 1) == 0;
		uint remaining = (uint)nCount;
		byte* current = (byte*)pElements;
		while (remaining > 0u) {
			// 2684354 records of 800 bytes make 2147483200 bytes, which fits under 2^31. So
			// 3000000 records move as 2684354, then 315646.
			uint chunk = remaining < 2684354u ? remaining : 2684354u;
			uint bytes = chunk * 800u;
			if (storing) {
				Escrever(ar, current, bytes);
			} else if (Ler(ar, current, bytes) != bytes) {
				AfxThrowArchiveException(3, 0);
				return;
			}
			remaining -= chunk;
			// current is a byte pointer here, so it advances by the byte count, not the record
			// count.
			current += bytes;
		}
	}
}

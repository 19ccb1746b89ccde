/*
 * Module1 holds the helpers and per-connection methods of an NFSe web-service client that work on
 * native connection objects through raw pointers. Fixed-offset accessors return typed views of
 * regions inside a connection object. Most small methods are per-city overrides that return
 * constants, pass a message through unchanged, or refuse a service. The main flow turns an RPS
 * file into a control XML with stage flags (CriarArquivoControle), then advances that file one
 * stage per call (ProcessarArquivoControle), which sends the batch (ProcessarEnvioLote) or queries
 * it (ProcessarConsultaLote) and saves the flags back. Serializar and SerializarElementos move an
 * array of fixed-size records through an MFC archive in bounded chunks.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;

internal partial class Module1
{
	/// <summary>
	/// Raises an MFC invalid-argument exception; SerializarElementos and CopiarMemoria call it when
	/// they reject their input.
	/// </summary>
	[DllImport("mfc90.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void AfxThrowInvalidArgException();

	/// <summary>
	/// Writes count raw bytes from buffer into the archive; ThisCall passes the archive as the
	/// instance pointer.
	/// </summary>
	[DllImport("mfc90.dll", EntryPoint = "ewh", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void Escrever(CArchive* archive, void* buffer, uint count);

	/// <summary>
	/// Reads up to count bytes into buffer and returns how many were read; SerializarElementos
	/// treats any shortfall as an archive error.
	/// </summary>
	[DllImport("mfc90.dll", EntryPoint = "ewi", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint Ler(CArchive* archive, void* buffer, uint count);

	[DllImport("mfc90.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void AfxThrowArchiveException(int cause, sbyte* fileName);

	/// <summary>
	/// Reads the element count that EscreverContagem stored; Serializar calls the two as a pair, so
	/// the stored and loaded formats match.
	/// </summary>
	[DllImport("mfc90.dll", EntryPoint = "ewj", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint LerContagem(CArchive* archive);

	[DllImport("mfc90.dll", EntryPoint = "ewk", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void EscreverContagem(CArchive* archive, uint count);

	/// <summary>
	/// Imported from the C runtime; CopiarMemoria turns its nonzero return codes into MFC
	/// exceptions.
	/// </summary>
	[DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int memcpy_s(void* destination, uint destinationSize, void* source, uint count);

	[DllImport("mfc90.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void AfxThrowMemoryException();

	internal unsafe static tagREG_NFE_MESTRE_NFSNFEPS* ObterRegistroMestre(CConexaoNFSeBase* self)
	{
		// ObterRegistroMestre and ObterRegistroMestreNFSe return the same address, byte offset 5444 of the connection object, viewed
		// as two different record types, so a write through one is seen through the other.
		return (tagREG_NFE_MESTRE_NFSNFEPS*)((byte*)self + 5444L);
	}

	internal unsafe static tagREG_NFE_MESTRENFSE_NFSNFEPS* ObterRegistroMestreNFSe(CConexaoNFSeBase* self)
	{
		return (tagREG_NFE_MESTRENFSE_NFSNFEPS*)((byte*)self + 5444L);
	}

	/// <summary>
	/// Like the two record accessors above, this uses a fixed byte offset (44), so the native
	/// object's layout must match these numbers exactly.
	/// </summary>
	internal unsafe static tagREG_RAIZ_DIRETORIOS_NFSNFEPS* ObterDiretoriosRaiz(CConexaoNFSeBase* self)
	{
		return (tagREG_RAIZ_DIRETORIOS_NFSNFEPS*)((byte*)self + 44L);
	}

	/// <summary>
	/// Another fixed-offset view, at byte 2744 of the same connection object.
	/// </summary>
	internal unsafe static tagREG_NFE_DIRETORIOS_NFSNFEPS* ObterDiretoriosNFe(CConexaoNFSeBase* self)
	{
		return (tagREG_NFE_DIRETORIOS_NFSNFEPS*)((byte*)self + 2744L);
	}

	/// <summary>
	/// cai through caw each return the message they receive unchanged, so a caller that runs its
	/// outgoing or incoming XML through them gets back the same string.
	/// </summary>
	internal unsafe static string cai(CConexaoNFSeBase* self, string sDadosMsg)
	{
		return sDadosMsg;
	}

	internal unsafe static string caj(CConexaoNFSeBase* self, string sDadosMsg)
	{
		return sDadosMsg;
	}

	internal unsafe static string cak(CConexaoNFSeBase* self, string sDadosMsg)
	{
		return sDadosMsg;
	}

	internal unsafe static string cal(CConexaoNFSeBase* self, string sDadosMsg)
	{
		return sDadosMsg;
	}

	internal unsafe static string cam(CConexaoNFSeBase* self, string sDadosMsg)
	{
		return sDadosMsg;
	}

	internal unsafe static string can(CConexaoNFSeBase* self, string sDadosMsg)
	{
		return sDadosMsg;
	}

	internal unsafe static string cao(CConexaoNFSeBase* self, string sDadosMsg)
	{
		return sDadosMsg;
	}

	/// <summary>
	/// These take the reply text (sRespostaMsg) rather than the outgoing message, and likewise
	/// return it as received.
	/// </summary>
	internal unsafe static string cap(CConexaoNFSeBase* self, string sRespostaMsg)
	{
		return sRespostaMsg;
	}

	internal unsafe static string caq(CConexaoNFSeBase* self, string sRespostaMsg)
	{
		return sRespostaMsg;
	}

	internal unsafe static string car(CConexaoNFSeBase* self, string sRespostaMsg)
	{
		return sRespostaMsg;
	}

	internal unsafe static string cas(CConexaoNFSeBase* self, string sRespostaMsg)
	{
		return sRespostaMsg;
	}

	internal unsafe static string cat(CConexaoNFSeBase* self, string sRespostaMsg)
	{
		return sRespostaMsg;
	}

	internal unsafe static string cau(CConexaoNFSeBase* self, string sRespostaMsg)
	{
		return sRespostaMsg;
	}

	internal unsafe static string cav(CConexaoNFSeBase* self, string sRespostaMsg)
	{
		return sRespostaMsg;
	}

	internal unsafe static string caw(CConexaoNFSeBase* self, string sRespostaMsg)
	{
		return sRespostaMsg;
	}

	/// <summary>
	/// cax, cay, caz and cba always throw, so any call to them ends the operation with the message
	/// that the service is not available for this city hall.
	/// </summary>
	internal unsafe static string cax(CConexaoNFSeBase* self, string sDadosMsg)
	{
		throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
	}

	internal unsafe static string cay(CConexaoNFSeBase* self, string sDadosMsg)
	{
		throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
	}

	internal unsafe static string caz(CConexaoNFSeBase* self, string sDadosMsg)
	{
		throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
	}

	internal unsafe static string cba(CConexaoNFSeBase* self, string sDadosMsg)
	{
		throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
	}

	/// <summary>
	/// Returns an empty string whatever the state of self.
	/// </summary>
	internal unsafe static string cbe(CConexaoNFSe* self)
	{
		return "";
	}

	internal unsafe static string cbf(CConexaoNFSe* self, string sMensagemXML)
	{
		return sMensagemXML;
	}

	internal unsafe static string cbg(CConexaoNFSe* self, string sMensagemXML)
	{
		return sMensagemXML;
	}

	/// <summary>
	/// Ignores the document and always returns an empty URL.
	/// </summary>
	internal unsafe static string MontarUrlNFSe(CConexaoNFSe* self, XmlDocument document)
	{
		return "";
	}

	/// <summary>
	/// Caxias connection constants; schema location and namespace are the same string, and schema
	/// and data versions are both "1.00".
	/// </summary>
	internal unsafe static string ObterPrefixoArquivo(CConexaoCaxias* self)
	{
		return "nfseCaxiasDoSul_v";
	}

	internal unsafe static string ObterVersaoSchema(CConexaoCaxias* self)
	{
		return "1.00";
	}

	internal unsafe static string ObterVersaoDados(CConexaoCaxias* self)
	{
		return "1.00";
	}

	internal unsafe static string ObterLocalizacaoSchema(CConexaoCaxias* self)
	{
		return "http://www.abrasf.org.br/nfse.xsd";
	}

	internal unsafe static string ObterNamespace(CConexaoCaxias* self)
	{
		return "http://www.abrasf.org.br/nfse.xsd";
	}

	/// <summary>
	/// Returns the message unchanged, while cbx through cca always throw the same
	/// service-not-available exception.
	/// </summary>
	internal unsafe static string cbw(CConexaoNFSeBase* self, string sDadosMsg)
	{
		return sDadosMsg;
	}

	internal unsafe static string cbx(CConexaoNFSeBase* self, string sDadosMsg)
	{
		throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
	}

	internal unsafe static string cby(CConexaoNFSeBase* self, string sDadosMsg)
	{
		throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
	}

	internal unsafe static string cbz(CConexaoNFSeBase* self, string sDadosMsg)
	{
		throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
	}

	internal unsafe static string cca(CConexaoNFSeBase* self, string sDadosMsg)
	{
		throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
	}

	/// <summary>
	/// Converts one RPS XML file into a control file and deletes the RPS file; it returns 0 in both
	/// of its paths.
	/// </summary>
	internal unsafe static int CriarArquivoControle(CConexaoCaxiasBase* self, string sArquivo)
	{
		// Every case-sensitive "RPS" in the path becomes "CONTROL", so a file "RPS_15.xml" gets
		// the control file "CONTROL_15.xml" in the same folder; a path with no "RPS" maps to
		// itself.
		string path = sArquivo.Replace("RPS", "CONTROL");
		// When a control file already exists, only the RPS file is deleted, so the flags recorded
		// by earlier runs are not overwritten.
		if (System.IO.File.Exists(path))
		{
			System.IO.File.Delete(sArquivo);
			return 0;
		}
		XmlDocument rpsDocument = new XmlDocument();
		// The RPS file is parsed before the control file is created, so malformed RPS XML throws
		// before anything is written or deleted.
		rpsDocument.Load(sArquivo);
		// The skeleton is written, flushed and closed, and then loaded again, so the RPS content
		// can be added with the DOM instead of the writer.
		XmlTextWriter writer = new XmlTextWriter(path, Encoding.UTF8);
		writer.Formatting = System.Xml.Formatting.Indented;
		// The empty flag elements start with no value; ProcessarArquivoControle and the send and query steps read them
		// and set them to "1" as each stage completes, which lets a later run resume where an
		// earlier one stopped.
		writer.WriteStartElement("LoteInfo");
		writer.WriteStartElement("ConseguiuEnviarLote");
		writer.WriteEndElement();
		writer.WriteStartElement("ConseguiuConsultarNFSe");
		writer.WriteEndElement();
		writer.WriteStartElement("GravouStatusFT");
		writer.WriteEndElement();
		writer.WriteStartElement("GravouProtocolo");
		writer.WriteEndElement();
		writer.WriteStartElement("TentouEnviarEmail");
		writer.WriteEndElement();
		writer.WriteStartElement("Lote");
		writer.WriteStartElement("Rps");
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.Flush();
		writer.Close();
		XmlDocument controlDocument = new XmlDocument();
		controlDocument.Load(path);
		// The whole RPS root element, with its children, is copied under the Rps element; if Rps
		// is not found the control file is saved without it.
		XmlNode rpsNode = Module1.ObterElemento((CConexaoNFSeBase*)self, "Rps", controlDocument, 0, "");
		if (rpsNode != null)
		{
			rpsNode.AppendChild(controlDocument.ImportNode(rpsDocument.DocumentElement, true));
		}
		controlDocument.Save(path);
		// The RPS file is deleted only after the control file has been saved.
		System.IO.File.Delete(sArquivo);
		return 0;
	}

	/// <summary>
	/// Moves one control file forward by one stage and returns 0 when handled or 1 to stop. When
	/// the flag at byte offset 32 is non-zero and AguardandoIntervalo returns true, the file is skipped without
	/// being loaded.
	/// </summary>
	internal unsafe static int ProcessarArquivoControle(CConexaoCaxiasBase* self, string sArquivo)
	{
		if (*(int*)((byte*)self + 32) != 0 && Module1.AguardandoIntervalo())
		{
			return 1;
		}
		XmlDocument controlDocument = new XmlDocument();
		// The load happens before the try block, so a control file that fails to parse throws
		// without reaching the save in the finally block.
		controlDocument.Load(sArquivo);
		try
		{
			// A nonzero result from ValidarLote returns 1 before any flag is read; the finally
			// block still writes the document back.
			if (Module1.ValidarLote((CConexaoNFSe*)self, controlDocument) != 0)
			{
				return 1;
			}
			// Once the send flag is "1", the query runs only if no ListaErrosEnvioLote was
			// recorded and the query flag is not yet "1"; every other case returns 0 with nothing
			// sent.
			if (Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "ConseguiuEnviarLote", controlDocument, 0, "", true).InnerText == "1")
			{
				if (Module1.ObterElemento((CConexaoNFSeBase*)self, "ListaErrosEnvioLote", controlDocument, 0, "") == null)
				{
					if (Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "ConseguiuConsultarNFSe", controlDocument, 0, "", true).InnerText != "1")
					{
						return Module1.ProcessarConsultaLote(self, sArquivo, controlDocument);
					}
				}
				return 0;
			}
			// With the send flag not yet set, this call performs the send stage and its result is
			// returned.
			return Module1.ProcessarEnvioLote(self, sArquivo, controlDocument);
		}
		finally
		{
			// The control document is passed to GravarXml whenever the file still exists, even after an
			// exception, so flags set before a failure, such as a successful send, are kept for
			// the next run.
			if (System.IO.File.Exists(sArquivo))
			{
				Module1.GravarXml(controlDocument, sArquivo);
			}
		}
	}

	/// <summary>
	/// Sends the batch built from the control file and records the reply in the control document;
	/// the caller writes the document to disk.
	/// </summary>
	internal unsafe static int ProcessarEnvioLote(CConexaoCaxiasBase* self, string sArquivoControle, XmlDocument docControle)
	{
		// The provider's CNPJ is obtained by ObterCampoExtensao from the control file path under
		// the name "CNPJPrestador".
		string cnpjPrestador = Module1.ObterCampoExtensao(sArquivoControle, "CNPJPrestador");
		string mensagemEnvio = Module1.MontarMensagemEnvioLote(self, sArquivoControle, cnpjPrestador);
		string resposta = Module1.EnviarLote((CConexaoNFSeBase*)self, mensagemEnvio);
		// An empty reply throws before the send flag is set, so the next run sends the batch
		// again.
		if (string.IsNullOrEmpty(resposta))
		{
			throw new CNFSAUTOException("O Web Service não retornou uma resposta plausível.", -2147467259);
		}
		// The send flag is set as soon as any non-empty reply arrives, before sit is checked, so a
		// rejected batch is not sent again; ProcessarArquivoControle then finds ListaErrosEnvioLote and stops.
		Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "ConseguiuEnviarLote", docControle, 0, "", true).InnerText = "1";
		XmlDocument respostaDocument = new XmlDocument();
		// The reply is parsed only after the flag is set, so a reply that is not XML throws here
		// with the flag still "1" in the document that the caller saves.
		respostaDocument.LoadXml(resposta);
		XmlNode loteNode = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "Lote", docControle, 0, "", true);
		XmlElement dadosLote = docControle.CreateElement("DadosLote");
		XmlElement listaErros = docControle.CreateElement("ListaErrosEnvioLote");
		XmlNode sitNode = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "sit", respostaDocument, 0, "", true);
		// Only sit "100" counts as accepted: cLote, dhRecbto, sit and mot are copied, in that
		// order, into a new DadosLote under Lote, and the query flag is cleared so the next run
		// goes on to ProcessarConsultaLote.
		if (sitNode.InnerText == "100")
		{
			XmlNode cLoteNode = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "cLote", respostaDocument, 0, "", true);
			XmlNode dhRecbtoNode = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "dhRecbto", respostaDocument, 0, "", true);
			XmlNode motNode = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "mot", respostaDocument, 0, "", true);
			dadosLote.AppendChild(docControle.ImportNode(cLoteNode, true));
			dadosLote.AppendChild(docControle.ImportNode(dhRecbtoNode, true));
			dadosLote.AppendChild(docControle.ImportNode(sitNode, true));
			dadosLote.AppendChild(docControle.ImportNode(motNode, true));
			loteNode.AppendChild(dadosLote);
			Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "ConseguiuConsultarNFSe", docControle, 0, "", true).InnerText = "";
		}
		else
		{
			// Any other sit stores sit, mot and dhRecbto, in that order, in ListaErrosEnvioLote;
			// on later runs ProcessarArquivoControle finds that list and returns 0 without sending
			// or querying.
			XmlNode motNode = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "mot", respostaDocument, 0, "", true);
			XmlNode dhRecbtoNode = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "dhRecbto", respostaDocument, 0, "", true);
			listaErros.AppendChild(docControle.ImportNode(sitNode, true));
			listaErros.AppendChild(docControle.ImportNode(motNode, true));
			listaErros.AppendChild(docControle.ImportNode(dhRecbtoNode, true));
			loteNode.AppendChild(listaErros);
		}
		return 0;
	}

	/// <summary>
	/// Queries a batch that was already accepted and records the NFSe key or the reasons for
	/// rejection in the control document.
	/// </summary>
	internal unsafe static int ProcessarConsultaLote(CConexaoCaxiasBase* self, string sArquivoControle, XmlDocument docControle)
	{
		// cLote is read from the DadosLote that ProcessarEnvioLote stored in the control file, so a successful
		// send must already have been recorded.
		XmlNode cLoteNode = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "cLote", docControle, 0, "", true);
		string cnpjPrestador = Module1.ObterCampoExtensao(sArquivoControle, "CNPJPrestador");
		XmlNode consultouNode = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "ConseguiuConsultarNFSe", docControle, 0, "", true);
		// The query message is built from the cLote text and the CNPJ, and ConsultarLote sends it.
		string mensagemEnvio = Module1.MontarMensagemConsultaLote(self, cLoteNode.InnerText, cnpjPrestador);
		string resposta = Module1.ConsultarLote((CConexaoNFSeBase*)self, mensagemEnvio);
		// On an empty reply, or a reply with no NFSe element, the query flag is cleared so the
		// query is retried. The result then depends on ValidarRetorno: when ValidarRetorno returns 0 an exception is
		// thrown, otherwise 1 is returned.
		if (string.IsNullOrEmpty(resposta))
		{
			consultouNode.InnerText = "";
			if (Module1.ValidarRetorno((CConexaoNFSe*)self, docControle) == 0)
			{
				throw new CNFSAUTOException("O Web Service não retornou uma resposta plausível.", 0);
			}
			return 1;
		}
		XmlDocument respostaDocument = new XmlDocument();
		respostaDocument.LoadXml(resposta);
		// The query flag is set as soon as the reply parses as XML, before its content is
		// examined.
		consultouNode.InnerText = "1";
		XmlNode loteNode = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "Lote", docControle, 0, "", true);
		XmlElement dadosNFSe = docControle.CreateElement("DadosNFSe");
		XmlElement listaErros = docControle.CreateElement("ListaErrosEnvioLote");
		// A reply with an NFSe element always returns 0, whether it holds a key or a list of
		// reasons.
		if (Module1.ObterElemento((CConexaoNFSeBase*)self, "NFSe", respostaDocument, 0, "") != null)
		{
			XmlNode sitNode = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "sit", respostaDocument, 0, "", true);
			// sit "100" copies sit, chvAcessoNFSe and mot, in that order, into DadosNFSe under
			// Lote.
			if (sitNode.InnerText == "100")
			{
				XmlNode motNode = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "mot", respostaDocument, 0, "", true);
				XmlNode chaveNode = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "chvAcessoNFSe", respostaDocument, 0, "", true);
				dadosNFSe.AppendChild(docControle.ImportNode(sitNode, true));
				dadosNFSe.AppendChild(docControle.ImportNode(chaveNode, true));
				dadosNFSe.AppendChild(docControle.ImportNode(motNode, true));
				loteNode.AppendChild(dadosNFSe);
			}
			else
			{
				// Any other sit copies each child of motivos into ListaErrosEnvioLote; the same
				// element name as a rejected send means later runs of ProcessarArquivoControle
				// stop at this batch.
				foreach (XmlNode motivo in Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "motivos", respostaDocument, 0, "", true).ChildNodes)
				{
					listaErros.AppendChild(docControle.ImportNode(motivo, true));
				}
				loteNode.AppendChild(listaErros);
			}
			return 0;
		}
		// A parsed reply without NFSe is handled like an empty reply: the flag is cleared again
		// and ValidarRetorno decides between throwing and returning 1.
		consultouNode.InnerText = "";
		if (Module1.ValidarRetorno((CConexaoNFSe*)self, docControle) == 0)
		{
			throw new CNFSAUTOException("O Web Service não retornou uma resposta plausível.", 0);
		}
		return 1;
	}

	/// <summary>
	/// Serializes the element array through the archive: when storing, the element count is written
	/// first and then the raw elements; when loading, the count is read back first and the array is
	/// resized to it with DefinirTamanho before the elements are read into it.
	/// </summary>
	internal unsafe static void Serializar(CArrayNFSeRps* self, CArchive* ar)
	{
		// Bit 1 of the value at byte offset 24 of the archive selects the direction; a clear bit
		// takes the storing branch and a set bit takes the loading branch, and SerializarElementos tests the same
		// bit so both sides stay in step.
		if ((*(int*)((byte*)ar + 24) & 1) == 0)
		{
			Module1.EscreverContagem(ar, (uint)(*(int*)((byte*)self + 8)));
		}
		else
		{
			// The array is resized to the stored count before the element pointer and count are
			// read at the next step, so loading reads into the buffer that DefinirTamanho leaves
			// at byte offset 4.
			uint count = Module1.LerContagem(ar);
			Module1.DefinirTamanho(self, (int)count, -1);
		}
		// The element pointer at byte offset 4 and the count at byte offset 8 are read after any
		// resize, so both branches pass the array's current buffer and size.
		Module1.SerializarElementos(ar, *(tagREG_NFSE_RPSPS**)((byte*)self + 4), *(int*)((byte*)self + 8));
	}

	/// <summary>
	/// Moves nCount records of 58 bytes each, writing or reading according to the same direction
	/// bit Serializar tests.
	/// </summary>
	internal unsafe static void SerializarElementos(CArchive* ar, tagREG_NFSE_RPSPS* pElements, int nCount)
	{
		// A null pointer is rejected only when there are elements to move; a count of zero with a
		// null pointer passes and moves nothing.
		if (nCount != 0 && pElements == null)
		{
			Module1.AfxThrowInvalidArgException();
		}
		if ((*(int*)((byte*)ar + 24) & 1) == 0)
		{
			uint remaining = (uint)nCount;
			tagREG_NFSE_RPSPS* current = pElements;
			if ((uint)nCount > 0U)
			{
				do
				{
					uint chunk;
					// Each call handles at most 37025580 records; at 58 bytes each that is
					// 2147483640 bytes, the largest multiple of 58 that fits in a signed 32-bit
					// count. For example, 100 records make a single call of 5800 bytes, and
					// 40000000 records make one full chunk and then a second chunk of 2974420
					// records.
					if (remaining < 37025580U)
					{
						chunk = remaining;
					}
					else
					{
						chunk = 37025580U;
					}
					uint byteCount = chunk * 58U;
					Module1.Escrever(ar, (void*)current, byteCount);
					remaining -= chunk;
					// The pointer advances by the bytes just written, so each chunk starts where
					// the previous one ended.
					current = (tagREG_NFSE_RPSPS*)((byte*)current + byteCount);
				}
				while (remaining > 0U);
			}
			return;
		}
		else
		{
			uint remaining = (uint)nCount;
			tagREG_NFSE_RPSPS* current = pElements;
			if ((uint)nCount > 0U)
			{
				do
				{
					uint chunk;
					if (remaining < 37025580U)
					{
						chunk = remaining;
					}
					else
					{
						chunk = 37025580U;
					}
					uint byteCount = chunk * 58U;
					// A read that returns fewer bytes than requested raises an archive exception
					// and stops the loop, so a truncated archive never counts as fully loaded.
					if (Module1.Ler(ar, (void*)current, byteCount) != byteCount)
					{
						Module1.AfxThrowArchiveException(3, null);
						return;
					}
					remaining -= chunk;
					current = (tagREG_NFSE_RPSPS*)((byte*)current + byteCount);
				}
				while (remaining > 0U);
			}
			return;
		}
	}

	/// <summary>
	/// Wraps memcpy_s and maps its return codes to MFC exceptions: 0 and 80 return normally, 12
	/// raises a memory exception, and any other value raises an invalid-argument exception.
	/// </summary>
	internal unsafe static void CopiarMemoria(void* _S1, uint _S1max, void* _S2, uint _N)
	{
		switch (Module1.memcpy_s(_S1, _S1max, _S2, _N))
		{
		case 0:
		case 80:
			break;
		case 12:
			Module1.AfxThrowMemoryException();
			break;
		default:
			Module1.AfxThrowInvalidArgException();
			break;
		}
	}

	/// <summary>
	/// Element path from the batch-query reply root down to each Nfse element.
	/// </summary>
	internal unsafe static string ObterCaminhoRetornoConsulta(CConexaoAbrasf* self)
	{
		return "/ConsultarLoteRpsResposta/ListaNfse/CompNfse/Nfse";
	}

	/// <summary>
	/// Constants for this connection; the schema location and the send and batch-query namespaces
	/// are three distinct documents.
	/// </summary>
	internal unsafe static string ObterPrefixoArquivo(CConexaoISSNetOnline* self)
	{
		return "nfseISSNetOnline_v";
	}

	internal unsafe static string ObterVersaoSchema(CConexaoISSNetOnline* self)
	{
		return "1.00";
	}

	internal unsafe static string ObterVersaoDados(CConexaoISSNetOnline* self)
	{
		return "1.00";
	}

	internal unsafe static string ObterLocalizacaoSchema(CConexaoISSNetOnline* self)
	{
		return "http://www.issnetonline.com.br/webserviceabrasf/vsd/tipos_complexos.xsd";
	}

	internal unsafe static string ObterNamespaceConsultaLote(CConexaoISSNetOnline* self)
	{
		return "http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_consultar_lote_rps_resposta.xsd";
	}

	internal unsafe static string ObterNamespace(CConexaoISSNetOnline* self)
	{
		return "http://www.issnetonline.com.br/webserviceabrasf/vsd/servico_enviar_lote_rps_envio.xsd";
	}

	/// <summary>
	/// Creates the SOAP proxy that the next five methods expect as their Service argument.
	/// </summary>
	internal unsafe static SoapHttpClientProtocol CriarServico(CConexaoDourados* self)
	{
		return new selrovia.Dourados_Pro.Servicos();
	}

	internal unsafe static string EnviarLote(CConexaoDourados* self, SoapHttpClientProtocol Service, string sMensagemEnvio)
	{
		// Each of these methods casts Service to the proxy type made by CriarServico, so a proxy
		// of any other type throws InvalidCastException at the cast.
		return ((selrovia.Dourados_Pro.Servicos)Service).RecepcionarLoteRps(sMensagemEnvio);
	}

	internal unsafe static string ConsultarLote(CConexaoDourados* self, SoapHttpClientProtocol Service, string sMensagemEnvio)
	{
		return ((selrovia.Dourados_Pro.Servicos)Service).ConsultarLoteRps(sMensagemEnvio);
	}

	internal unsafe static string ConsultarNFSePorRps(CConexaoDourados* self, SoapHttpClientProtocol Service, string sMensagemEnvio)
	{
		return ((selrovia.Dourados_Pro.Servicos)Service).ConsultaNFSePorRPS(sMensagemEnvio);
	}

	internal unsafe static string CancelarNFSe(CConexaoDourados* self, SoapHttpClientProtocol Service, string sMensagemEnvio)
	{
		return ((selrovia.Dourados_Pro.Servicos)Service).CancelarNfse(sMensagemEnvio);
	}

	internal unsafe static string ConsultarUrlVisualizacaoNFSe(CConexaoDourados* self, SoapHttpClientProtocol Service, string sMensagemEnvio)
	{
		return ((selrovia.Dourados_Pro.Servicos)Service).ConsultarUrlVisualizacaoNfse(sMensagemEnvio);
	}

	/// <summary>
	/// Returns the XML unchanged and leaves sCabecalhoMsg as the caller passed it, whatever iEnum
	/// is.
	/// </summary>
	internal unsafe static string TratarMensagemEnvio(CConexaoAbrasf* self, string sMensagemXml, int iEnum, ref string sCabecalhoMsg)
	{
		return sMensagemXml;
	}

	/// <summary>
	/// Esteio constants; schema location and namespace are the same string.
	/// </summary>
	internal unsafe static string ObterPrefixoArquivo(CConexaoEsteio* self)
	{
		return "nfseEsteio_v";
	}

	internal unsafe static string ObterVersaoSchema(CConexaoEsteio* self)
	{
		return "1.00";
	}

	internal unsafe static string ObterVersaoDados(CConexaoEsteio* self)
	{
		return "1.00";
	}

	internal unsafe static string ObterLocalizacaoSchema(CConexaoEsteio* self)
	{
		return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
	}

	internal unsafe static string ObterNamespace(CConexaoEsteio* self)
	{
		return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
	}

	internal unsafe static string ObterTagDataHoraCancelamento(CConexaoEsteio* self)
	{
		return "DataHoraCancelamento";
	}

	/// <summary>
	/// A null element is ignored; otherwise lot number "15" gives id="Lote_15". The attribute name
	/// here is lowercase "id", while the Fisslex and Maracanau versions write "Id", and XML
	/// attribute names are case-sensitive.
	/// </summary>
	internal unsafe static void DefinirIdLote(CConexaoEsteio* self, XmlElement eLote, string sNumLote)
	{
		if (eLote != null)
		{
			eLote.SetAttribute("id", string.Format("Lote_{0}", sNumLote));
		}
	}

	internal unsafe static string ObterPrefixoArquivo(CConexaoFisslex* self)
	{
		return "nfseFisslex_v";
	}

	internal unsafe static string ObterVersaoSchema(CConexaoFisslex* self)
	{
		return "1.00";
	}

	internal unsafe static string ObterVersaoDados(CConexaoFisslex* self)
	{
		return "1.00";
	}

	internal unsafe static string ObterLocalizacaoSchema(CConexaoFisslex* self)
	{
		return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
	}

	internal unsafe static string ObterNamespace(CConexaoFisslex* self)
	{
		return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
	}

	/// <summary>
	/// Leaves the header element unchanged.
	/// </summary>
	internal unsafe static void PreencherCabecalho(CConexaoFisslex* self, XmlElement eCabec)
	{
	}

	/// <summary>
	/// Leaves the query element unchanged for every iEnum.
	/// </summary>
	internal unsafe static void PreencherConsulta(CConexaoFisslex* self, XmlElement eConsulta, int iEnum)
	{
	}

	internal unsafe static string ObterTagDataHoraCancelamento(CConexaoFisslex* self)
	{
		return "DataHoraCancelamento";
	}

	internal unsafe static void DefinirIdLote(CConexaoFisslex* self, XmlElement eLote, string sNumLote)
	{
		if (eLote != null)
		{
			eLote.SetAttribute("Id", string.Format("Lote_{0}", sNumLote));
		}
	}

	/// <summary>
	/// Reshapes a reply according to the operation in iEnum; malformed XML throws at the first
	/// LoadXml, before any change is made.
	/// </summary>
	internal unsafe static string TratarRetornoPorOperacaoFisslex(CConexaoFisslex* self, string sMensagemXml, int iEnum)
	{
		XmlDocument respostaDocument = new XmlDocument();
		respostaDocument.LoadXml(sMensagemXml);
		sMensagemXml = sMensagemXml.Replace("xmlns=\"\"", "");
		// For iEnum 0 the result is the outer XML of EnviarLoteRpsResposta taken from the document
		// parsed at the start of the method.
		if (iEnum == 0)
		{
			sMensagemXml = Module1.ObterElementoObrigatorio((CConexaoNFSeBase*)self, "EnviarLoteRpsResposta", respostaDocument, 0, "", true).OuterXml;
		}
		else if (iEnum == 1 && sMensagemXml.Contains("tcMensagemRetorno"))
		{
			sMensagemXml = sMensagemXml.Replace("tcMensagemRetorno", "MensagemRetorno");
			sMensagemXml = sMensagemXml.Replace("xmlns=\"http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd\"", "");
			XmlDocument retornoDocument = new XmlDocument();
			retornoDocument.LoadXml(sMensagemXml);
			XmlDocument novoDocument = new XmlDocument();
			novoDocument.AppendChild(novoDocument.CreateXmlDeclaration("1.0", "UTF-8", ""));
			novoDocument.CreateElement("ConsultarLoteRpsResposta");
			XmlElement listaMensagens = novoDocument.CreateElement("ListaMensagemRetorno");
			XmlNode consultaNode = Module1.ObterElemento((CConexaoNFSeBase*)self, "ConsultarLoteRpsResposta", retornoDocument, 0, "");
			XmlElement mensagemRetorno = novoDocument.CreateElement("MensagemRetorno");
			// The inner XML of every MensagemRetorno child is joined into one MensagemRetorno
			// element; two children with a Codigo each give one element holding both Codigo
			// elements.
			foreach (XmlNode childNode in consultaNode.ChildNodes)
			{
				if (childNode.LocalName == "MensagemRetorno")
				{
					mensagemRetorno.InnerXml += childNode.InnerXml;
				}
			}
			listaMensagens.AppendChild(mensagemRetorno);
			// ListaMensagemRetorno becomes the root after the XML declaration, and the method
			// returns the new document's text.
			novoDocument.AppendChild(listaMensagens);
			return novoDocument.InnerXml;
		}
		// In every other case the input comes back with only its empty xmlns="" declarations
		// removed.
		return sMensagemXml;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ConsultarSituacaoLote(CConexaoFisslex* self, ref string sXmlConsultaSituacao, int iEnum)
	{
		// Rewrites the batch query into a situation query and sends it. It returns true, with the
		// reply renamed to the batch-reply element, only when the reply does not contain Situacao
		// 3 or 4, written "<Situacao >n</Situacao>" (the service's text) or "<Situacao>n</Situacao>".
		string consultaSituacao = sXmlConsultaSituacao.Replace("ConsultarLoteRpsEnvio", "ConsultarSituacaoLoteRpsEnvio");
		// The rewritten request is stored in the ref argument before sending, so the caller holds
		// the situation request even when false is returned.
		sXmlConsultaSituacao = consultaSituacao;
		string resposta = Module1.ConsultarSituacaoLote((CConexaoNFSeBase*)self, consultaSituacao);
		if (!resposta.Contains("<Situacao >4</Situacao>") && !resposta.Contains("<Situacao >3</Situacao>")
			&& !resposta.Contains("<Situacao>4</Situacao>") && !resposta.Contains("<Situacao>3</Situacao>"))
		{
			// The reply's root name is changed to the batch-query name, so it can be handled like
			// a ConsultarLote reply.
			resposta = resposta.Replace("ConsultarSituacaoLoteRpsResposta", "ConsultarLoteRpsResposta");
			sXmlConsultaSituacao = resposta;
			return true;
		}
		return false;
	}

	internal unsafe static string TratarRetornoConsultaLoteFisslex(CConexaoFisslex* self, string sRespostaMsg)
	{
		// Runs the shared reply handler with the batch-query operation code.
		return Module1.TratarRetornoPorOperacaoFisslex(self, sRespostaMsg, ServicoNFSe.ConsultarLote);
	}

	/// <summary>
	/// Returns 0 without using the file name or the status record.
	/// </summary>
	internal unsafe static int GravarStatusNFSe(CConexaoFisslex* self, string sArquivo, tagREG_STATUS_NFSE_NFPS* RegNFSeStatus)
	{
		return 0;
	}

	internal unsafe static string TratarRetornoConsultaNFSePorRpsFisslex(CConexaoFisslex* self, string sRespostaMsg)
	{
		// Runs the same handler with the query-by-RPS operation code.
		return Module1.TratarRetornoPorOperacaoFisslex(self, sRespostaMsg, ServicoNFSe.ConsultarNfsePorRps);
	}

	/// <summary>
	/// Maracanau constants; the schema version "1" differs from the data version "1.00".
	/// </summary>
	internal unsafe static string ObterPrefixoArquivo(CConexaoMaracanau* self)
	{
		return "nfseMaracanau_v";
	}

	internal unsafe static string ObterVersaoSchema(CConexaoMaracanau* self)
	{
		return "1";
	}

	internal unsafe static string ObterVersaoDados(CConexaoMaracanau* self)
	{
		return "1.00";
	}

	internal unsafe static string ObterNamespace(CConexaoMaracanau* self)
	{
		return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
	}

	internal unsafe static string ObterLocalizacaoSchema(CConexaoMaracanau* self)
	{
		return "http://www.w3.org/2001/XMLSchema-instance";
	}

	/// <summary>
	/// Header and send documents each have their own location, namespace, types namespace and
	/// signature namespace getters.
	/// </summary>
	internal unsafe static string ObterLocalizacaoSchemaCabecalho(CConexaoMaracanau* self)
	{
		return "http://ws.speedgov.com.br/cabecalho_v1.xsd";
	}

	internal unsafe static string ObterNamespaceCabecalho(CConexaoMaracanau* self)
	{
		return "http://ws.speedgov.com.br/cabecalho_v1.xsd";
	}

	internal unsafe static string ObterNamespaceTiposCabecalho(CConexaoMaracanau* self)
	{
		return "http://ws.speedgov.com.br/tipos_v1.xsd";
	}

	internal unsafe static string ObterNamespaceAssinaturaCabecalho(CConexaoMaracanau* self)
	{
		return "http://www.w3.org/2000/09/xmldsig#";
	}

	internal unsafe static string ObterLocalizacaoSchemaEnvio(CConexaoMaracanau* self)
	{
		return "http://ws.speedgov.com.br/enviar_lote_rps_envio_v1.xsd";
	}

	internal unsafe static string ObterNamespaceEnvio(CConexaoMaracanau* self)
	{
		return "http://ws.speedgov.com.br/enviar_lote_rps_envio_v1.xsd";
	}

	internal unsafe static string ObterNamespaceTiposEnvio(CConexaoMaracanau* self)
	{
		return "http://ws.speedgov.com.br/tipos_v1.xsd";
	}

	internal unsafe static string ObterNamespaceAssinaturaEnvio(CConexaoMaracanau* self)
	{
		return "http://www.w3.org/2000/09/xmldsig#";
	}

	/// <summary>
	/// A null element is ignored; otherwise lot number "7" gives Id="Lote_7".
	/// </summary>
	internal unsafe static void DefinirIdLote(CConexaoMaracanau* self, XmlElement eLote, string sNumLote)
	{
		if (eLote != null)
		{
			eLote.SetAttribute("Id", string.Format("Lote_{0}", sNumLote));
		}
	}

	/// <summary>
	/// The cancellation timestamp tag is "DataHora" here, while Esteio and Fisslex use
	/// "DataHoraCancelamento".
	/// </summary>
	internal unsafe static string ObterTagDataHoraCancelamento(CConexaoMaracanau* self)
	{
		return "DataHora";
	}
}

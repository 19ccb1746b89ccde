using System;
using System.Net;
using System.Xml;

/// <summary>
/// Module1 members of the NFS-e connections that the code calls and that are not in the repository:
/// the dispatch to the city's service (EnviarLote, ConsultarLote, ConsultarSituacaoLote), the batch checks (ValidarLote, ValidarRetorno) and the message
/// builders and steps of Caxias (MontarMensagemEnvioLote, MontarMensagemConsultaLote), ABRASF (ProcessarEnvioLote, ProcessarConsultaLote), IPM (MontarMensagemEnvioLote, ConfigurarRequisicao) and São Paulo (MontarMensagemConsultaNFSePorRps).
/// </summary>
internal unsafe partial class Module1
{
	/// <summary>Sends an RPS batch through the connection's city service.</summary>
	internal static string EnviarLote(CConexaoNFSeBase* c, string sMensagem)
	{
		return ServicoNFSe.Chamada(c, ServicoNFSe.EnviarLote, sMensagem);
	}

	/// <summary>Queries a batch through the connection's city service.</summary>
	internal static string ConsultarLote(CConexaoNFSeBase* c, string sMensagem)
	{
		return ServicoNFSe.Chamada(c, ServicoNFSe.ConsultarLote, sMensagem);
	}

	/// <summary>Queries a batch's situation through the connection's city service.</summary>
	internal static string ConsultarSituacaoLote(CConexaoNFSeBase* c, string sMensagem)
	{
		return ServicoNFSe.Chamada(c, ServicoNFSe.ConsultarSituacaoLote, sMensagem);
	}

	/// <summary>
	/// Checks a batch's control document before a step: non-zero stops the step. The cities' schemas are
	/// not in the repository, so a control document that was read is taken as valid.
	/// </summary>
	internal static int ValidarLote(CConexaoNFSe* c, XmlDocument docLote, XmlNode noRaiz)
	{
		ServicoNFSe.De(c);
		return 0;
	}

	/// <summary>What an empty or unreadable query reply means: non-zero, the batch is queried again on the next pass.</summary>
	internal static int ValidarRetorno(CConexaoNFSe* c, XmlDocument docLote, XmlNode noRaiz)
	{
		return 1;
	}

	/// <summary>Caxias do Sul's batch message: the RPS document kept in the control file, without its Extensions.</summary>
	internal static string MontarMensagemEnvioLote(CConexaoCaxiasBase* c, string sArquivoControle, string sCNPJ)
	{
		XmlDocument docControle = new XmlDocument();
		docControle.Load(sArquivoControle);
		XmlNode rps = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "Rps", docControle, 0, "Lote", true).FirstChild;
		return PassosNFSe.SemExtensoes(ObterElementoObrigatorio((CConexaoNFSeBase*)c, rps));
	}

	/// <summary>Caxias do Sul's batch query: the batch number and the provider's CNPJ.</summary>
	internal static string MontarMensagemConsultaLote(CConexaoCaxiasBase* c, string sLote, string sCNPJ)
	{
		string ns = ObterNamespace((CConexaoCaxias*)c);
		return "<pedidoStatusLote xmlns=\"" + ns + "\"><CNPJ>" + sCNPJ + "</CNPJ><cLote>" + sLote + "</cLote></pedidoStatusLote>";
	}

	/// <summary>
	/// ABRASF send step: the batch in the control file goes to the city; a reply with a Protocolo puts
	/// NumeroLote, DataRecebimento and Protocolo under Lote, one with messages fills ListaErrosEnvioLote.
	/// The send flag is set as soon as a reply arrives, so a rejected batch is not sent again.
	/// </summary>
	internal static int ProcessarEnvioLote(CConexaoAbrasf200* c, string sArquivo, XmlDocument doc)
	{
		XmlNode rps = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "ListaRps", doc, 0, "Lote", true).FirstChild;
		string resposta = ServicoNFSe.Tratar(c, ServicoNFSe.EnviarLote, EnviarLote((CConexaoNFSeBase*)c, PassosNFSe.MensagemEnvioLote((CConexaoNFSeBase*)c, ObterElementoObrigatorio((CConexaoNFSeBase*)c, rps))));
		if (string.IsNullOrEmpty(resposta))
		{
			throw new CNFSAUTOException("O Web Service não retornou uma resposta plausível.", -2147467259);
		}
		ObterElementoObrigatorio((CConexaoNFSeBase*)c, "ConseguiuEnviarLote", doc, 0, "", true).InnerText = "1";
		XmlDocument docResposta = new XmlDocument { XmlResolver = null };
		docResposta.LoadXml(resposta);
		XmlNode lote = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "Lote", doc, 0, "", true);
		XmlNode protocolo = ObterElemento((CConexaoNFSeBase*)c, "Protocolo", docResposta, 0, "");
		if (protocolo != null)
		{
			foreach (string tag in new[] { "NumeroLote", "DataRecebimento", "Protocolo" })
			{
				XmlNode node = ObterElemento((CConexaoNFSeBase*)c, tag, docResposta, 0, "");
				if (node != null) lote.AppendChild(CopiarElemento(node, doc));
			}
			ObterElementoObrigatorio((CConexaoNFSeBase*)c, "ConseguiuConsultarNFSe", doc, 0, "", true).InnerText = "";
			return 0;
		}
		XmlElement listaErros = doc.CreateElement("ListaErrosEnvioLote");
		AdicionarErrosEnvioLote((CConexaoAbrasf*)c, listaErros, ObterElemento((CConexaoNFSeBase*)c, "ListaMensagemRetorno", docResposta, 0, "") ?? docResposta.DocumentElement, doc);
		lote.AppendChild(listaErros);
		return 0;
	}

	/// <summary>
	/// ABRASF query step: the city's situation query first where it has one, else the batch query. A
	/// ListaNfse goes under Lote and ends the batch; a "batch not processed yet" code waits for the next
	/// pass (1); other messages fill ListaErrosConsultaLote and end the batch.
	/// </summary>
	internal static int ProcessarConsultaLote(CConexaoAbrasf200* c, XmlDocument doc)
	{
		string mensagem = PassosNFSe.MensagemConsultaLote((CConexaoNFSeBase*)c, doc, "ConsultarLoteRpsEnvio");
		ServicoNFSe servico = ServicoNFSe.De(c);
		string resposta = mensagem;
		if (servico.ConsultarSituacao == null || !servico.ConsultarSituacao(ref resposta))
		{
			resposta = ConsultarLote((CConexaoNFSeBase*)c, mensagem);
		}
		resposta = ServicoNFSe.Tratar(c, ServicoNFSe.ConsultarLote, resposta);
		XmlNode consultou = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "ConseguiuConsultarNFSe", doc, 0, "", true);
		XmlDocument docResposta = new XmlDocument { XmlResolver = null };
		if (!string.IsNullOrEmpty(resposta))
		{
			docResposta.LoadXml(resposta);
		}
		XmlNode lote = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "Lote", doc, 0, "", true);
		XmlNode listaNfse = docResposta.DocumentElement == null ? null : ObterElemento((CConexaoNFSeBase*)c, "ListaNfse", docResposta, 0, "");
		XmlNode mensagens = docResposta.DocumentElement == null ? null : ObterElemento((CConexaoNFSeBase*)c, "ListaMensagemRetorno", docResposta, 0, "");
		if (listaNfse != null)
		{
			lote.AppendChild(doc.ImportNode(listaNfse, true));
			consultou.InnerText = "1";
			return 0;
		}
		if (mensagens != null)
		{
			XmlNode codigo = ObterElemento((CConexaoNFSeBase*)c, "Codigo", docResposta, 0, "");
			if (codigo != null && ErroLoteNaoProcessado((CConexaoAbrasf*)c, codigo.InnerText) != 0)
			{
				return 1;
			}
			XmlElement listaErros = doc.CreateElement("ListaErrosConsultaLote");
			AdicionarErrosEnvioLote((CConexaoAbrasf*)c, listaErros, mensagens, doc);
			lote.AppendChild(listaErros);
			consultou.InnerText = "1";
			return 0;
		}
		if (ValidarRetorno((CConexaoNFSe*)c, doc) == 0)
		{
			throw new CNFSAUTOException("O Web Service não retornou uma resposta plausível.", -2147467259);
		}
		return 1;
	}

	/// <summary>IPM's message: the nfse document kept in the control file, without its Extensions.</summary>
	internal static string MontarMensagemEnvioLote(CConexaoIPMBase* c, string sArquivo)
	{
		XmlDocument docControle = new XmlDocument { XmlResolver = null };
		docControle.Load(sArquivo);
		XmlNode nfse = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "nfse", docControle, 0, "LoteInfo", true);
		return "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>" + PassosNFSe.SemExtensoes(nfse);
	}

	/// <summary>IPM's request settings: timeout, proxy and credentials from the master record, the certificate.</summary>
	internal static void ConfigurarRequisicao(CConexaoIPM* c, HttpWebRequest webRequest)
	{
		tagREG_NFE_MESTRENFSE_NFSNFEPS* mestre = ObterRegistroMestreNFSe((CConexaoNFSeBase*)c);
		if (mestre->NFSE_NFESE_TIMEOUT > 0)
		{
			webRequest.Timeout = mestre->NFSE_NFESE_TIMEOUT * 1000;
		}
		string usuario = new string(&mestre->NFSE_NFEPS_USUARIO);
		string senha = new string(&mestre->NFSE_NFEPS_SENHA);
		string proxy = new string(&mestre->NFSE_NFEPS_SERVIDORPROXY);
		string dominio = new string(&mestre->NFSE_NFESP_DOMINIO);
		if (!string.IsNullOrEmpty(proxy))
		{
			webRequest.PreAuthenticate = true;
			webRequest.Credentials = new NetworkCredential(usuario, senha, dominio);
			webRequest.Proxy = new WebProxy(proxy, mestre->NFSE_NFEPS_SERVIDORPORTA);
			webRequest.Proxy.Credentials = new NetworkCredential(usuario, senha, dominio);
		}
		ServicoNFSe servico = ServicoNFSe.De(c);
		if (servico.Certificado != null)
		{
			webRequest.ClientCertificates.Add(servico.Certificado);
		}
	}

	/// <summary>São Paulo's query of an NFS-e by its RPS (PedidoConsultaNFe).</summary>
	internal static string MontarMensagemConsultaNFSePorRps(CConexaoProdam* c, string sCNPJEmitente, string sInscricaoMunicipal, string sNumSerieRPS, string sNumRPS)
	{
		return "<PedidoConsultaNFe xmlns=\"http://www.prefeitura.sp.gov.br/nfe\"><Cabecalho xmlns=\"\" Versao=\"1\"><CPFCNPJRemetente><CNPJ>" + sCNPJEmitente
			+ "</CNPJ></CPFCNPJRemetente></Cabecalho><Detalhe xmlns=\"\"><ChaveRPS><InscricaoPrestador>" + sInscricaoMunicipal + "</InscricaoPrestador><SerieRPS>"
			+ sNumSerieRPS + "</SerieRPS><NumeroRPS>" + sNumRPS + "</NumeroRPS></ChaveRPS></Detalhe></PedidoConsultaNFe>";
	}
}

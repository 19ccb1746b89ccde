using System;
using System.Xml;

/// <summary>
/// The NFS-e connections' virtual steps whose native bodies are missing, by provider family: make the
/// control file from an RPS file, move it one step (send, query), and the host's single calls (batch
/// situation, NFS-e by RPS, cancellation). Each family runs the members the code holds for it; the
/// message builders here write the ABRASF, DSF and São Paulo requests from the control file.
/// </summary>
internal static unsafe class PassosNFSe
{
	/// <summary>Makes the control file (RPS -> CONTROL) with the family's own member.</summary>
	internal static int CriarArquivoControle(void* c, string sArquivo)
	{
		switch (ServicoNFSe.De(c).Grupo)
		{
			case "caxias": return Module1.CriarArquivoControle((CConexaoCaxiasBase*)c, sArquivo);
			case "ipm": return Module1.IPMBaseCriarArquivoControle((CConexaoIPMBase*)c, sArquivo);
			case "dsf": return Module1.DSFBaseCriarArquivoControle((CConexaoDSFBase*)c, sArquivo);
			case "saopaulo": return Module1.CriarArquivoControle((CConexaoProdam*)c, sArquivo);
			case "fgmaiss": return Module1.FGMAISSBaseCriarArquivoControle((CConexaoFGMAISSBase*)c, sArquivo);
			case "abrasf200": return Module1.CriarArquivoControle((CConexaoAbrasf200*)c, sArquivo);
			default: return Module1.CriarArquivoControle((CConexaoAbrasf*)c, sArquivo);
		}
	}

	/// <summary>
	/// Moves a control file one step with the family's own member: 0 handled, 1 to be called again. The
	/// ABRASF 1.0 cities' own step is not in the code; they take the ABRASF 2.00 step, which reads the
	/// same control file. The status record receives DSF's and São Paulo's errors.
	/// </summary>
	internal static int ProcessarArquivoControle(void* c, string sArquivo, tagREG_STATUS_NFSE_NFPS* RegNFSeStatus)
	{
		switch (ServicoNFSe.De(c).Grupo)
		{
			case "caxias": return Module1.ProcessarArquivoControle((CConexaoCaxiasBase*)c, sArquivo);
			case "ipm": return Module1.ProcessarArquivoControle((CConexaoIPMBase*)c, sArquivo);
			case "dsf": return ProcessarDSF((CConexaoDSFBase*)c, sArquivo, RegNFSeStatus, false);
			case "saopaulo": return ProcessarDSF((CConexaoDSFBase*)c, sArquivo, RegNFSeStatus, true);
			case "fgmaiss": return Module1.FGMAISSBaseConsultarSituacaoLote((CConexaoFGMAISSBase*)c, sArquivo, RegNFSeStatus);
			default: return Module1.ProcessarArquivoControle((CConexaoAbrasf200*)c, sArquivo);
		}
	}

	/// <summary>The batch's situation (ConsultarSituacaoLoteRps), the city's reply.</summary>
	internal static string ConsultarSituacao(void* c, string sArquivoControle)
	{
		XmlDocument doc = Ler(sArquivoControle);
		string grupo = ServicoNFSe.De(c).Grupo;
		if (grupo == "dsf" || grupo == "saopaulo" || grupo == "caxias" || grupo == "ipm" || grupo == "fgmaiss")
			return Module1.cbx((CConexaoNFSeBase*)c, null);
		return ServicoNFSe.Tratar(c, ServicoNFSe.ConsultarSituacaoLote, Module1.ConsultarSituacaoLote((CConexaoNFSeBase*)c, MensagemConsultaLote((CConexaoNFSeBase*)c, doc, "ConsultarSituacaoLoteRpsEnvio")));
	}

	/// <summary>The NFS-e of the batch's first RPS, the city's reply.</summary>
	internal static string ConsultarPorRps(void* c, string sArquivoControle)
	{
		return Avulsa(c, sArquivoControle, ServicoNFSe.ConsultarNfsePorRps);
	}

	/// <summary>Cancels the first NFS-e of the batch (as recorded by the query step), the city's reply.</summary>
	internal static string Cancelar(void* c, string sArquivoControle)
	{
		return Avulsa(c, sArquivoControle, ServicoNFSe.CancelarNfse);
	}

	/// <summary>One of the host's single calls (by RPS, cancellation), its message built from the control file.</summary>
	private static string Avulsa(void* c, string sArquivoControle, int iOperacao)
	{
		var b = (CConexaoNFSeBase*)c;
		ServicoNFSe s = ServicoNFSe.De(c);
		XmlDocument doc = Ler(sArquivoControle);
		bool bPorRps = iOperacao == ServicoNFSe.ConsultarNfsePorRps;
		string mensagem = null;
		switch (s.Grupo)
		{
			case "caxias":
			case "ipm":
			case "fgmaiss":
				break;
			case "saopaulo":
				mensagem = bPorRps ? Module1.MontarMensagemConsultaNFSePorRps((CConexaoProdam*)c, sArquivoControle) : CancelamentoSaoPaulo(b, s, doc);
				break;
			case "dsf":
				mensagem = Elemento(s, bPorRps ? "ReqConsultaNFSeRPS" : "ReqCancelamentoNFSe", Cabecalho(b, doc, false) + "<Lote xmlns=\"\" Id=\"lote:1\">" + (bPorRps
					? "<RPSConsulta><RPS><InscricaoMunicipalPrestador>" + Texto(b, doc, "InscricaoMunicipalPrestador") + "</InscricaoMunicipalPrestador><NumeroRPS>"
						+ Texto(b, doc, "NumeroRPS") + "</NumeroRPS><SeriePrestacao>" + Texto(b, doc, "SerieRPS") + "</SeriePrestacao></RPS></RPSConsulta>"
					: "<Nota Id=\"nota:1\"><InscricaoMunicipalPrestador>" + Texto(b, doc, "InscricaoMunicipalPrestador") + "</InscricaoMunicipalPrestador><NumeroNota>"
						+ Texto(b, doc, "NumeroNFe") + "</NumeroNota><CodigoVerificacao>" + Texto(b, doc, "CodigoVerificacao")
						+ "</CodigoVerificacao><MotivoCancelamento>Cancelamento pedido pelo prestador</MotivoCancelamento></Nota>") + "</Lote>");
				break;
			default:
				mensagem = bPorRps
					? Elemento(s, "ConsultarNfseRpsEnvio", "<IdentificacaoRps>" + Module1.ObterElementoObrigatorio(b, "IdentificacaoRps", doc, 0, "", true).InnerXml + "</IdentificacaoRps>" + Prestador(b, doc))
					: CancelamentoAbrasf(b, s, doc);
				break;
		}
		return ServicoNFSe.Tratar(c, iOperacao, ServicoNFSe.Chamada(b, iOperacao, mensagem));
	}

	private static string CancelamentoSaoPaulo(CConexaoNFSeBase* b, ServicoNFSe s, XmlDocument doc)
	{
		string inscricao = Texto(b, doc, "InscricaoPrestador"), numero = Texto(b, doc, "NumeroNFe");
		return Elemento(s, "PedidoCancelamentoNFe", Cabecalho(b, doc, true) + "<Detalhe xmlns=\"\"><ChaveNFe><InscricaoPrestador>" + inscricao
			+ "</InscricaoPrestador><NumeroNFe>" + numero + "</NumeroNFe></ChaveNFe><AssinaturaCancelamento>"
			+ Module1.AssinarTexto(inscricao.PadLeft(8, '0') + numero.PadLeft(12, '0'), s.Certificado) + "</AssinaturaCancelamento></Detalhe>");
	}

	private static string CancelamentoAbrasf(CConexaoNFSeBase* b, ServicoNFSe s, XmlDocument doc)
	{
		string numero = Module1.ObterElementoObrigatorio(b, "Numero", doc, 0, "InfNfse", true).InnerText;
		return Elemento(s, "CancelarNfseEnvio", "<Pedido><InfPedidoCancelamento Id=\"Cancelamento_" + numero + "\"><IdentificacaoNfse><Numero>"
			+ numero + "</Numero><Cnpj>" + Texto(b, doc, "Cnpj") + "</Cnpj><InscricaoMunicipal>" + Texto(b, doc, "InscricaoMunicipal")
			+ "</InscricaoMunicipal><CodigoMunicipio>" + *(int*)((byte*)b + 9512) + "</CodigoMunicipio></IdentificacaoNfse><CodigoCancelamento>1</CodigoCancelamento></InfPedidoCancelamento></Pedido>");
	}

	/// <summary>
	/// DSF (bSaoPaulo false) and São Paulo's step: send while ConseguiuEnviarLote is not 1, then query the
	/// batch while ConseguiuConsultarNFSe is not 1 and no send error was kept (every NFS-e of the reply
	/// goes into the control file). Send errors fill ListaErrosEnvioLote; a query reply's errors go into
	/// the status record as well: DSF's Erros and Alertas, São Paulo's Erro (none when the reply has none).
	/// </summary>
	internal static int ProcessarDSF(CConexaoDSFBase* c, string sArquivo, tagREG_STATUS_NFSE_NFPS* RegNFSeStatus, bool bSaoPaulo)
	{
		var b = (CConexaoNFSeBase*)c;
		XmlDocument doc = Ler(sArquivo);
		try
		{
			XmlNode raiz = Module1.ObterElementoObrigatorio(b, doc.DocumentElement);
			if (raiz.LocalName != "LoteInfo")
				throw new CNFSAUTOException("Elemento raiz do arquivo de controle informado está incorreto", -2147467259);
			XmlNode enviou = Module1.ObterElementoObrigatorio(b, "ConseguiuEnviarLote", doc, 0, "", true);
			XmlNode consultou = Module1.ObterElementoObrigatorio(b, "ConseguiuConsultarNFSe", doc, 0, "", true);
			XmlDocument resposta;
			XmlElement listaErros;
			if (enviou.InnerText != "1")
			{
				resposta = Resposta(Module1.EnviarLote(b, SemExtensoes(raiz.LastChild)));
				enviou.InnerText = "1";
				if (Sucesso(b, resposta))
				{
					foreach (string tag in new[] { "NumeroLote", "ChaveNFeRPS", "ChavesNFSeRPS" })
					{
						XmlNode node = Module1.ObterElemento(b, tag, resposta, 0, "");
						if (node != null) raiz.AppendChild(doc.ImportNode(node, true));
					}
					return 0;
				}
				listaErros = doc.CreateElement("ListaErrosEnvioLote");
				CarregarErros(c, listaErros, resposta, doc, bSaoPaulo);
				raiz.AppendChild(listaErros);
				return 0;
			}
			if (Module1.ObterElemento(b, "ListaErrosEnvioLote", doc, 0, "") != null || consultou.InnerText == "1")
				return 0;
			resposta = Resposta(Module1.ConsultarLote(b, Elemento(ServicoNFSe.De(c), bSaoPaulo ? "PedidoConsultaLote" : "ReqConsultaLote",
				Cabecalho(b, doc, bSaoPaulo).Replace("</Cabecalho>", "<NumeroLote>" + Texto(b, doc, "NumeroLote") + "</NumeroLote></Cabecalho>"))));
			listaErros = doc.CreateElement("ListaErrosConsultaLote");
			if (!bSaoPaulo && Module1.DSFBaseCarregarListaErros(c, "Erros", listaErros, resposta, doc))
				return 1;
			consultou.InnerText = "1";
			if (Sucesso(b, resposta))
			{
				XmlNode lista;
				for (int i = 0; (lista = Module1.ObterElemento(b, bSaoPaulo ? "NFe" : "ListaNFSe", resposta, i, "")) != null; i++)
					raiz.AppendChild(doc.ImportNode(lista, true));
			}
			else
			{
				if (bSaoPaulo) CarregarErros(c, listaErros, resposta, doc, true);
				raiz.AppendChild(listaErros);
			}
			if (RegNFSeStatus != null)
			{
				uint iPosicao = 0;
				Module1.DSFBaseGravarErrosStatus(c, bSaoPaulo ? listaErros : Module1.ObterElemento(b, "Erros", resposta, 0, ""), ref iPosicao, RegNFSeStatus);
				if (!bSaoPaulo)
					Module1.DSFBaseGravarErrosStatus(c, Module1.ObterElemento(b, "Alertas", resposta, 0, ""), ref iPosicao, RegNFSeStatus);
			}
			return 0;
		}
		finally
		{
			if (System.IO.File.Exists(sArquivo))
				Module1.GravarXml(doc, sArquivo);
		}
	}

	private static void CarregarErros(CConexaoDSFBase* c, XmlElement listaErros, XmlDocument resposta, XmlDocument doc, bool bSaoPaulo)
	{
		if (bSaoPaulo)
			Module1.CarregarListaErros((CConexaoProdam*)c, "Erro", listaErros, resposta, doc);
		else
			Module1.DSFBaseCarregarListaErros(c, "Erros", listaErros, resposta, doc);
	}

	private static bool Sucesso(CConexaoNFSeBase* c, XmlDocument resposta)
	{
		return Module1.ObterElementoObrigatorio(c, "Sucesso", resposta, 0, "", true).InnerText == "true";
	}

	private static XmlDocument Resposta(string sResposta)
	{
		if (string.IsNullOrEmpty(sResposta))
			throw new CNFSAUTOException("O Web Service não retornou uma resposta plausível.", -2147467259);
		XmlDocument doc = new XmlDocument { XmlResolver = null };
		doc.LoadXml(sResposta);
		return doc;
	}

	/// <summary>The DSF / São Paulo Cabecalho of a query: the sender's CNPJ (and DSF's city code and version).</summary>
	private static string Cabecalho(CConexaoNFSeBase* c, XmlDocument doc, bool bSaoPaulo)
	{
		XmlNode remetente = Module1.ObterElementoObrigatorio(c, "CPFCNPJRemetente", doc, 0, "", true);
		return bSaoPaulo
			? "<Cabecalho xmlns=\"\" Versao=\"1\">" + remetente.OuterXml + "</Cabecalho>"
			: "<Cabecalho xmlns=\"\"><CodCidade>" + Texto(c, doc, "CodCidade") + "</CodCidade>" + remetente.OuterXml + "<Versao>1</Versao></Cabecalho>";
	}

	/// <summary>The batch message: the RPS document without its Extensions, the batch's Id set as the city does.</summary>
	internal static string MensagemEnvioLote(CConexaoNFSeBase* c, XmlNode rps)
	{
		XmlDocument doc = new XmlDocument { XmlResolver = null };
		doc.LoadXml(SemExtensoes(rps));
		XmlElement lote = (XmlElement)Module1.ObterElemento(c, "LoteRps", doc, 0, "");
		XmlNode numero = Module1.ObterElemento(c, "NumeroLote", doc, 0, "");
		if (lote != null && numero != null)
			ServicoNFSe.De(c).DefinirIdLote(lote, numero.InnerText);
		return doc.OuterXml;
	}

	/// <summary>A batch query (ConsultarLoteRpsEnvio or ConsultarSituacaoLoteRpsEnvio): the provider and the batch's Protocolo.</summary>
	internal static string MensagemConsultaLote(CConexaoNFSeBase* c, XmlDocument doc, string sRaiz)
	{
		string protocolo = Module1.ObterElementoObrigatorio(c, "Protocolo", doc, 0, "Lote", true).InnerText;
		return Elemento(ServicoNFSe.De(c), sRaiz, Prestador(c, doc) + "<Protocolo>" + protocolo + "</Protocolo>");
	}

	private static string Prestador(CConexaoNFSeBase* c, XmlDocument doc)
	{
		return "<Prestador><Cnpj>" + Texto(c, doc, "Cnpj") + "</Cnpj><InscricaoMunicipal>" + Texto(c, doc, "InscricaoMunicipal") + "</InscricaoMunicipal></Prestador>";
	}

	private static string Elemento(ServicoNFSe s, string sNome, string sConteudo)
	{
		return "<" + sNome + " xmlns=\"" + s.Namespace + "\">" + sConteudo + "</" + sNome + ">";
	}

	private static string Texto(CConexaoNFSeBase* c, XmlDocument doc, string sTag)
	{
		return Module1.ObterElementoObrigatorio(c, sTag, doc, 0, "", true).InnerText;
	}

	/// <summary>A node's XML without its Extensions element (the host's fields for the library, not for the city).</summary>
	internal static string SemExtensoes(XmlNode node)
	{
		XmlNode copia = node.CloneNode(true);
		foreach (XmlNode extensao in ((XmlElement)copia).GetElementsByTagName("Extensions").Cast())
			extensao.ParentNode.RemoveChild(extensao);
		return copia.OuterXml;
	}

	private static System.Collections.Generic.List<XmlNode> Cast(this XmlNodeList lista)
	{
		var nodes = new System.Collections.Generic.List<XmlNode>();
		foreach (XmlNode node in lista) nodes.Add(node);
		return nodes;
	}

	private static XmlDocument Ler(string sArquivo)
	{
		XmlDocument doc = new XmlDocument { XmlResolver = null };
		doc.Load(sArquivo);
		return doc;
	}
}

using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

/// <summary>
/// The NF-e/CT-e web-service jobs that the native half of the library ran for the desktop host (not in
/// the repository), in managed code: each builds the request, signs and checks it where the document
/// asks for it, writes it to the connection's folder, calls the service (CChamaWebService_*, static or
/// WSDL mode; CWSDL_SEFAZ_*; NfeCancelamento2), writes the reply and parses it into the host's record.
/// The call settings are those of Module1.CriarChamaWebServiceParam; a call that fails after its
/// retries ends in its exception.
/// </summary>
internal unsafe class CServicoSEFAZ
{
	private const string NsNFe = "http://www.portalfiscal.inf.br/nfe";
	private const string NsCTe = "http://www.portalfiscal.inf.br/cte";

	private readonly CConexaoWebServiceNFeBase* m_c;
	private readonly CNFE_WebService m_WebService;
	private tagREG_REG_WSDL_CFG_NFSNFEPS m_Cfg;
	private readonly uint m_ltpSEFAZ;

	/// <param name="c">Connection: temporary (@904), XML (@1204) and message folders, certificate file.</param>
	/// <param name="webService">Address, WSDL file (empty: static proxies) and environment of the service.</param>
	/// <param name="cfg">Call settings (meanings in tagREG_REG_WSDL_CFG_NFSNFEPS).</param>
	/// <param name="ltpSEFAZ">Contingency kind that picks the static proxy (0 normal, 3 SCAN, 7 SVC-RS, 8 SVC-SP).</param>
	public CServicoSEFAZ(CConexaoWebServiceNFeBase* c, CNFE_WebService webService, tagREG_REG_WSDL_CFG_NFSNFEPS cfg, uint ltpSEFAZ)
	{
		m_c = c;
		m_WebService = webService;
		m_Cfg = cfg;
		m_ltpSEFAZ = ltpSEFAZ;
	}

	private sbyte Ambiente => m_WebService.m_cAmbiente;

	private string PastaTemp => new string(m_c->m_szPathTemp);

	private CChamaWebServiceParam Parametros()
	{
		return Module1.CriarChamaWebServiceParam(*m_c, m_WebService, ref m_Cfg, Ambiente, m_ltpSEFAZ);
	}

	private X509Certificate2 Certificado()
	{
		return new X509Certificate2(Module1.GetCertificado(*m_c, ref m_Cfg), m_Cfg.sServicoSEFAZ, X509KeyStorageFlags.MachineKeySet);
	}

	/// <summary>Kept and saved as it is (no re-indenting): a signed element must go out and be stored as it was signed.</summary>
	private static XmlDocument Documento(string sXml)
	{
		var doc = new XmlDocument { PreserveWhitespace = true };
		doc.LoadXml(sXml);
		return doc;
	}

	/// <summary>The reply's payload as a document of its own (the ...Result wrapper of the WSDL mode is dropped).</summary>
	private static XmlDocument GravarRetorno(XmlNode retorno, string sArquivo)
	{
		if (retorno != null && retorno.LocalName.EndsWith("Result"))
		{
			XmlNode filho = retorno.FirstChild;
			while (filho != null && filho.NodeType != XmlNodeType.Element)
				filho = filho.NextSibling;
			retorno = filho;
		}
		if (retorno == null)
			throw new Exception("O Web Service não retornou uma resposta plausível.");
		var doc = new XmlDocument { PreserveWhitespace = true };
		doc.AppendChild(doc.ImportNode(retorno, true));
		doc.Save(sArquivo);
		return doc;
	}

	private static XmlDocument Chamar(CChamaWebService servico, string sVersao, int iUF, XmlDocument pedido, string sArquivoPedido, string sArquivoRetorno)
	{
		pedido.Save(sArquivoPedido);
		return GravarRetorno(servico.Executar(sVersao, iUF, pedido.DocumentElement), sArquivoRetorno);
	}

	private XmlDocument Chamar(CWSDL_SEFAZ_WCF servico, string sVersao, int iUF, XmlDocument pedido, string sArquivoPedido, string sArquivoRetorno)
	{
		servico.m_Ambiente = Ambiente;
		servico.m_sURI = m_WebService.m_Endereco;
		servico.m_CertificadoData = Module1.GetCertificado(*m_c, ref m_Cfg);
		servico.m_sSenha = m_Cfg.sServicoSEFAZ;
		servico.m_iTimeOut = (int)m_Cfg.ulVersao;
		servico.m_iQuantidadeTentativas = (int)m_Cfg.ulTimeOut;
		servico.m_bIgnorar_ServerCertificate = m_Cfg.bForceSoap12 == 1;
		servico.m_Expect100Continue = m_Cfg.bUsarComplementoSSL == 1;
		servico.m_sProxyServer = m_Cfg.sCidadeUF;
		servico.m_sProxyServer_Usuario = m_Cfg.sCidade;
		servico.m_sProxyServer_Senha = m_Cfg.sUF;
		servico.m_sProxyServer_Dominio = m_Cfg.sProxy;
		servico.m_iProxyPort = (int)m_Cfg.ulProxyPort;
		servico.m_ProtocoloDeSeguranca = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
		pedido.Save(sArquivoPedido);
		using (servico)
			return GravarRetorno(servico.Chamar(sVersao, iUF, pedido.DocumentElement), sArquivoRetorno);
	}

	/// <summary>Whether the event's reply (retEvento, retEventoCTe) says the authority registered it (135, 136, 155).</summary>
	private static bool Registrado(XmlNode retEvento)
	{
		return Array.IndexOf(new[] { "135", "136", "155" }, retEvento.SelectSingleNode("*[local-name()='infEvento']/*[local-name()='cStat']")?.InnerText) >= 0;
	}

	/// <summary>Signs the document's signable tag (Get_TipoXML); a signature already there is replaced (AssinarElemento).</summary>
	private void Assinar(XmlDocument doc)
	{
		Module1.AssinarDocumento(m_c, doc, Certificado());
	}

	/// <summary>NF-e service status (consStatServ) into its record.</summary>
	public void StatusServicoNF(int iUF, string sVersao, tagREG_NFESTATUSSERVICONF_RET_NFSNFEPS* pRet)
	{
		XmlDocument pedido = Documento(string.Format("<consStatServ xmlns='{0}' versao='{1}'><tpAmb>{2}</tpAmb><cUF>{3}</cUF><xServ>STATUS</xServ></consStatServ>", NsNFe, sVersao, Ambiente, iUF));
		XmlDocument ret = Chamar(new CChamaWebService_nfeStatusServicoNF300(Parametros()), sVersao, iUF, pedido,
			Module1.gerarNomeArquivoXmlPedidoStatusServico(m_c), Module1.gerarNomeArquivoXmlStatusServico(m_c));
		Module1.LerRetConsStatServNFe(m_c, ret, ret.DocumentElement, pRet);
	}

	/// <summary>
	/// Batch authorization (enviNFe) of the NF-e files: each is checked for blank and empty fields
	/// (Module1.ValidarPreenchimentoCampos), signed and validated against its schema; the reply goes to LerRetEnviNFe.
	/// </summary>
	public void AutorizarLote(int iUF, string sVersao, string sIdLote, bool bSincrono, string[] arquivosNFe, tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS* pRet)
	{
		var lote = new System.Text.StringBuilder();
		foreach (string arquivo in arquivosNFe)
		{
			var nfe = new XmlDocument { PreserveWhitespace = true };
			nfe.Load(arquivo);
			Module1.ValidarPreenchimentoCampos(null, nfe.DocumentElement);
			Assinar(nfe);
			if (!Module1.ValidarXML(m_c, nfe.DocumentElement, out string sErros))
				throw new Exception(sErros);
			lote.Append(nfe.DocumentElement.OuterXml);
		}
		XmlDocument pedido = Documento(string.Format("<enviNFe xmlns='{0}' versao='{1}'><idLote>{2}</idLote><indSinc>{3}</indSinc>{4}</enviNFe>", NsNFe, sVersao, sIdLote, bSincrono ? 1 : 0, lote));
		XmlDocument ret = Chamar(new CChamaWebService_nfeAutorizacao310(Parametros()), sVersao, iUF, pedido,
			Module1.gerarNomeArquivoXmlEnvioLote(m_c, sIdLote), Module1.gerarNomeArquivoXmlRetornoLote(m_c, sIdLote));
		Module1.LerRetEnviNFe(m_c, ret, ret.DocumentElement, pRet);
	}

	/// <summary>Result of an authorization batch (consReciNFe) into the batch record (LerRetConsReciNFe).</summary>
	public void ConsultarRecibo(int iUF, string sVersao, string sRecibo, tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS* pRet)
	{
		XmlDocument pedido = Documento(string.Format("<consReciNFe xmlns='{0}' versao='{1}'><tpAmb>{2}</tpAmb><nRec>{3}</nRec></consReciNFe>", NsNFe, sVersao, Ambiente, sRecibo));
		XmlDocument ret = Chamar(new CChamaWebService_nfeRetAutorizacao310(Parametros()), sVersao, iUF, pedido,
			Module1.gerarNomeArquivoXmlPedidoConsultaRecibo(m_c, sRecibo), Module1.gerarNomeArquivoXmlProtocoloConsultaRecibo(m_c, sRecibo));
		Module1.LerRetConsReciNFe(m_c, ret, ret.DocumentElement, pRet);
	}

	/// <summary>NF-e query by access key (consSitNFe).</summary>
	public void ConsultarSituacaoNF(int iUF, string sVersao, string sChaveAcesso, tagREG_NFECONSULTANF_RET_NFSNFEPS* pRet)
	{
		XmlDocument pedido = Documento(string.Format("<consSitNFe xmlns='{0}' versao='{1}'><tpAmb>{2}</tpAmb><xServ>CONSULTAR</xServ><chNFe>{3}</chNFe></consSitNFe>", NsNFe, sVersao, Ambiente, sChaveAcesso));
		XmlDocument ret = Chamar(new CChamaWebService_nfeConsultaNF300(Parametros()), sVersao, iUF, pedido,
			Module1.gerarNomeArquivoXmlPedidoSituacao(m_c, sChaveAcesso), Module1.gerarNomeArquivoXmlSituacao(m_c, sChaveAcesso));
		Module1.LerRetConsSitNFe(m_c, ret, ret.DocumentElement, pRet);
	}

	/// <summary>Inutilization of a number range (inutNFe, signed).</summary>
	public void InutilizarNumeracao(int iUF, string sVersao, string sAno, string sCNPJ, string sModelo, string sSerie, string sNumeroInicial, string sNumeroFinal, string sJustificativa, tagREG_NFEINUTILIZACAO_RET_NFSNFEPS* pRet)
	{
		string sId = string.Format("ID{0:D2}{1}{2}{3}{4:D3}{5:D9}{6:D9}", iUF, sAno, sCNPJ, sModelo, Convert.ToInt32(sSerie), Convert.ToInt64(sNumeroInicial), Convert.ToInt64(sNumeroFinal));
		XmlDocument pedido = Documento(string.Format("<inutNFe xmlns='{0}' versao='{1}'><infInut Id='{2}'><tpAmb>{3}</tpAmb><xServ>INUTILIZAR</xServ><cUF>{4}</cUF><ano>{5}</ano><CNPJ>{6}</CNPJ><mod>{7}</mod><serie>{8}</serie><nNFIni>{9}</nNFIni><nNFFin>{10}</nNFFin><xJust>{11}</xJust></infInut></inutNFe>",
			NsNFe, sVersao, sId, Ambiente, iUF, sAno, sCNPJ, sModelo, sSerie, sNumeroInicial, sNumeroFinal, Module1.EscaparTextoXml(sJustificativa, false, true)));
		Assinar(pedido);
		XmlDocument ret = Chamar(new CChamaWebService_nfeInutilizacaoNF310(Parametros()), sVersao, iUF, pedido,
			Module1.gerarNomeArquivoXmlPedidoInutilizacao(m_c, (short)iUF, sAno, sCNPJ, sModelo, sSerie, sNumeroInicial, sNumeroFinal),
			Module1.gerarNomeArquivoXmlRetornoInutlizacao(m_c, (short)iUF, sAno, sCNPJ, sModelo, sSerie, sNumeroInicial, sNumeroFinal));
		Module1.LerRetInutNFe(m_c, ret, ret.DocumentElement, pRet);
	}

	/// <summary>Cancellation, version 2.00 (cancNFe, signed), through NfeCancelamento2.</summary>
	public void CancelarNF(int iUF, string sChaveAcesso, string sProtocolo, string sJustificativa, tagREG_NFECANCELAMENTO_RET_NFSNFEPS* pRet)
	{
		XmlDocument pedido = Documento(string.Format("<cancNFe xmlns='{0}' versao='2.00'><infCanc Id='ID{1}'><tpAmb>{2}</tpAmb><xServ>CANCELAR</xServ><chNFe>{1}</chNFe><nProt>{3}</nProt><xJust>{4}</xJust></infCanc></cancNFe>",
			NsNFe, sChaveAcesso, Ambiente, sProtocolo, Module1.EscaparTextoXml(sJustificativa, false, true)));
		Assinar(pedido);
		XmlDocument ret = Chamar(new Cancelamento2(), "2.00", iUF, pedido,
			Module1.gerarNomeArquivoXmlPedidoCancelamentoNFe(m_c, sChaveAcesso), Module1.gerarNomeArquivoXmlRetornoCancelamentoNFe(m_c, sChaveAcesso));
		Module1.LerRetCancNFe(m_c, ret, ret.DocumentElement, pRet);
	}

	/// <summary>NfeCancelamento2 called through CWSDL_SEFAZ_WCF.Chamar: the same settings and tries as the other calls.</summary>
	private sealed class Cancelamento2 : CWSDL_SEFAZ_WCF
	{
		protected override XmlNode OnChamar(string sVersaoDados, int iUF, XmlNode xmlDadoscMsg)
		{
			var servico = new NFeWebService.NFe2.NfeCancelamento.NfeCancelamento2(m_sURI);
			servico.nfeCabecMsgValue = new NFeWebService.NFe2.NfeCancelamento.nfeCabecMsg { cUF = iUF.ToString(), versaoDados = sVersaoDados };
			servico.ClientCertificates.Add(GetCertificate());
			if (m_iTimeOut >= 1 && m_iTimeOut <= 3600000)
				servico.Timeout = m_iTimeOut;
			return servico.nfeCancelamentoNF2(xmlDadoscMsg);
		}
	}

	/// <summary>Taxpayer registry query (ConsCad) by CNPJ; returns how many infCad went to pInfCad.</summary>
	public int ConsultarCadastro(int iUF, string sVersao, string sUF, string sCNPJ, tagREG_NFECONSULTACADASTRO_RET_NFSNFEPS* pRet, tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS* pInfCad, int nMax)
	{
		XmlDocument pedido = Documento(string.Format("<ConsCad xmlns='{0}' versao='{1}'><infCons><xServ>CONS-CAD</xServ><UF>{2}</UF><CNPJ>{3}</CNPJ></infCons></ConsCad>", NsNFe, sVersao, sUF, sCNPJ));
		XmlDocument ret = Chamar(new CChamaWebService_nfeConsultaCadastro200(Parametros()), sVersao, iUF, pedido,
			Module1.gerarNomeArquivoXmlPedidoConsultaCadastro(m_c), Module1.gerarNomeArquivoXmlRetornoConsultaCadastro(m_c));
		return Module1.LerRetConsCad(m_c, ret, ret.DocumentElement, pRet, pInfCad, nMax);
	}

	/// <summary>DF-e distribution (distDFeInt) from the last NSU; the reply's head goes to LerRetDistDFeInt.</summary>
	public void DistribuirDFe(int iUF, string sCNPJ, string sUltNSU, tagREG_NFEDISTDFEINTERESSE_RET_NFSNFEPS* pRet)
	{
		XmlDocument pedido = Documento(string.Format("<distDFeInt xmlns='{0}' versao='1.00'><tpAmb>{1}</tpAmb><cUFAutor>{2}</cUFAutor><CNPJ>{3}</CNPJ><distNSU><ultNSU>{4:D15}</ultNSU></distNSU></distDFeInt>", NsNFe, Ambiente, iUF, sCNPJ, Convert.ToInt64(sUltNSU)));
		XmlDocument ret = Chamar(new CChamaWebService_nfeDistDFeInteresse100(Parametros()), "1.00", iUF, pedido,
			Module1.GetArquivoDistDFeInt(*m_c), Module1.GetArquivoRetDistDFeInt(*m_c));
		Module1.LerRetDistDFeInt(m_c, ret, ret.DocumentElement, pRet);
	}

	/// <summary>
	/// Event reception: the envEvento that Module1.MensagemCartaCorrecao, MensagemEventoCancelamento or
	/// MensagemEvento built, signed; builds procEventoNFe (evento + retEvento), writes it to
	/// {Id}-procEventoNFe.xml when the event was registered (a rejection keeps the earlier one) and parses it
	/// with LerProcEventoNFe. A rejection of the whole batch (no retEvento) puts retEnvEvento's status in retEvento.
	/// </summary>
	public void EnviarEvento(int iUF, string sMensagem, tagREG_EVENTONF_PROCEVENTONFE_NFSNFEPS* pRet)
	{
		XmlDocument pedido = Documento(sMensagem);
		Assinar(pedido);
		var ns = new XmlNamespaceManager(pedido.NameTable);
		ns.AddNamespace("NFe", NsNFe);
		var evento = (XmlElement)pedido.SelectSingleNode("/NFe:envEvento/NFe:evento", ns);
		string sId = evento.SelectSingleNode("NFe:infEvento/@Id", ns).Value;
		string sVersao = pedido.DocumentElement.GetAttribute("versao");
		XmlDocument ret = Chamar(new CWSDL_SEFAZ_NfeRecepcaoEvento(), sVersao, iUF, pedido,
			Module1.gerarNomeArquivoEvEnvio(m_c, sId), Module1.gerarNomeArquivoEvRetEnvio(m_c, sId));
		XmlNode retEvento = ret.DocumentElement.SelectSingleNode("NFe:retEvento", ns);
		if (retEvento == null)
		{
			string sCStat = Module1.SelecionarNo(ret, ret.DocumentElement, "NFe", NsNFe, "./NFe:cStat")?.InnerText;
			pRet->retEvento.cStat = string.IsNullOrEmpty(sCStat) ? 0 : Convert.ToInt32(sCStat);
			Module1.CopiarTexto(Module1.SelecionarNo(ret, ret.DocumentElement, "NFe", NsNFe, "./NFe:xMotivo")?.InnerText, pRet->retEvento.xMotivo, 300u);
			return;
		}
		XmlDocument proc = Documento(string.Format("<procEventoNFe xmlns='{0}' versao='{1}'>{2}{3}</procEventoNFe>", NsNFe, sVersao, evento.OuterXml, retEvento.OuterXml));
		if (Registrado(retEvento))
			proc.Save(Path.Combine(PastaTemp, sId + "-procEventoNFe.xml"));
		Module1.LerProcEventoNFe(m_c, proc, proc.DocumentElement, pRet);
	}

	/// <summary>Query of the NF-e issued to the company (consNFeDest) from the last NSU.</summary>
	public void ConsultarNFeDestinadas(int iUF, string sCNPJ, string sIndNFe, string sIndEmi, long iUltNSU, tagREG_NFEDISTDFEINTERESSE_RET_NFSNFEPS* pRet)
	{
		XmlDocument pedido = Documento(string.Format("<consNFeDest xmlns='{0}' versao='1.01'><tpAmb>{1}</tpAmb><xServ>CONSULTAR NFE DEST</xServ><CNPJ>{2}</CNPJ><indNFe>{3}</indNFe><indEmi>{4}</indEmi><ultNSU>{5}</ultNSU></consNFeDest>", NsNFe, Ambiente, sCNPJ, sIndNFe, sIndEmi, iUltNSU));
		XmlDocument ret = Chamar(new CWSDL_SEFAZ_NfeConsultaDest(), "1.01", iUF, pedido,
			Module1.GetArquivoPedConsNFeDest(*m_c, iUltNSU), Module1.GetArquivoConsNFeDest(*m_c, iUltNSU));
		Module1.LerRetornoDFe(m_c, ret, ret.DocumentElement, pRet);
	}

	/// <summary>Download of an NF-e issued to the company (downloadNFe); each procNFe received goes to {chNFe}-procNFe.xml in the XML folder.</summary>
	public void BaixarNFe(int iUF, string sCNPJ, string sChaveAcesso, tagREG_NFEDISTDFEINTERESSE_RET_NFSNFEPS* pRet)
	{
		XmlDocument pedido = Documento(string.Format("<downloadNFe xmlns='{0}' versao='1.00'><tpAmb>{1}</tpAmb><xServ>DOWNLOAD NFE</xServ><CNPJ>{2}</CNPJ><chNFe>{3}</chNFe></downloadNFe>", NsNFe, Ambiente, sCNPJ, sChaveAcesso));
		XmlDocument ret = Chamar(new CWSDL_SEFAZ_NfeDownloadNF(), "1.00", iUF, pedido,
			Module1.GetArquivoPedDownloadNFe(*m_c, sChaveAcesso), Module1.GetArquivoRetDownloadNFe(*m_c, sChaveAcesso));
		Module1.LerRetornoDFe(m_c, ret, ret.DocumentElement, pRet);
		foreach (XmlElement retNFe in Module1.SelecionarNos(ret, ret.DocumentElement, "NFe", NsNFe, "./NFe:retNFe[NFe:procNFe]"))
		{
			var proc = new XmlDocument { PreserveWhitespace = true };
			proc.AppendChild(proc.ImportNode(Module1.SelecionarNo(ret, retNFe, "NFe", NsNFe, "./NFe:procNFe/*"), true));
			proc.Save(Path.Combine(m_c->m_sPathXML, Module1.SelecionarNo(ret, retNFe, "NFe", NsNFe, "./NFe:chNFe").InnerText + "-procNFe.xml"));
		}
	}

	/// <summary>CT-e service status (consStatServCte) into its record (LerRetConsStatServCTe).</summary>
	public void StatusServicoCT(int iUF, string sVersao, tagREG_CTESTATUSSERVICOCT_RET_NFSNFEPS* pRet)
	{
		XmlDocument pedido = Documento(string.Format("<consStatServCte xmlns='{0}' versao='{1}'><tpAmb>{2}</tpAmb><xServ>STATUS</xServ></consStatServCte>", NsCTe, sVersao, Ambiente));
		XmlDocument ret = Chamar(new CChamaWebService_cteStatusServicoCT200(Parametros()), sVersao, iUF, pedido,
			Module1.GetArquivoPedStaCTe(*m_c), Module1.GetArquivoStaCTe(*m_c));
		Module1.LerRetConsStatServCTe(m_c, ret, ret.DocumentElement, pRet);
	}

	/// <summary>CT-e query by access key (consSitCTe): status and protocol.</summary>
	public void ConsultarSituacaoCT(int iUF, string sVersao, string sChaveAcesso, tagREG_CTECONSULTACT_RET_NFSNFEPS* pRet)
	{
		XmlDocument pedido = Documento(string.Format("<consSitCTe xmlns='{0}' versao='{1}'><tpAmb>{2}</tpAmb><xServ>CONSULTAR</xServ><chCTe>{3}</chCTe></consSitCTe>", NsCTe, sVersao, Ambiente, sChaveAcesso));
		XmlDocument ret = Chamar(new CChamaWebService_cteConsultaCT200(Parametros()), sVersao, iUF, pedido,
			Module1.GetArquivoPedSitCTe(*m_c, sChaveAcesso), Module1.GetArquivoSitCTe(*m_c, sChaveAcesso));
		Module1.LerRetConsSitCTe(m_c, ret, ret.DocumentElement, pRet);
	}

	/// <summary>
	/// CT-e cancellation event (eventoCTe 110111, signed): builds procEventoCTe (eventoCTe + retEventoCTe),
	/// writes it to {Id}-procEventoCTe.xml when the event was registered and parses it with LerProcEventoCTe.
	/// </summary>
	public void CancelarCTe(int iUF, string sVersao, string sChaveAcesso, string sCNPJ, string sProtocolo, string sJustificativa, tagREG_EVENTOCT_PROCEVENTOCTE_NFSNFEPS* pRet)
	{
		string sId = "ID110111" + sChaveAcesso + "01";
		XmlDocument pedido = Documento(string.Format("<eventoCTe xmlns='{0}' versao='{1}'><infEvento Id='{2}'><cOrgao>{3}</cOrgao><tpAmb>{4}</tpAmb><CNPJ>{5}</CNPJ><chCTe>{6}</chCTe><dhEvento>{7}</dhEvento><tpEvento>110111</tpEvento><nSeqEvento>1</nSeqEvento>" +
			"<detEvento versaoEvento='{1}'><evCancCTe><descEvento>Cancelamento</descEvento><nProt>{8}</nProt><xJust>{9}</xJust></evCancCTe></detEvento></infEvento></eventoCTe>",
			NsCTe, sVersao, sId, iUF, Ambiente, sCNPJ, sChaveAcesso, Module1.GetDataHoraAtual(true, false), sProtocolo, Module1.EscaparTextoXml(sJustificativa, false, true)));
		Module1.AssinarElemento(m_c, pedido, pedido.DocumentElement, "infEvento", NsCTe, Certificado());
		XmlDocument ret = Chamar(new CWSDL_SEFAZ_CteRecepcaoEvento(), sVersao, iUF, pedido,
			Path.Combine(PastaTemp, sId + "-eventoCTe.xml"), Path.Combine(PastaTemp, sId + "-retEventoCTe.xml"));
		XmlDocument proc = Documento(string.Format("<procEventoCTe xmlns='{0}' versao='{1}'>{2}{3}</procEventoCTe>", NsCTe, sVersao, pedido.DocumentElement.OuterXml, ret.DocumentElement.OuterXml));
		if (Registrado(ret.DocumentElement))
			proc.Save(Path.Combine(PastaTemp, sId + "-procEventoCTe.xml"));
		Module1.LerProcEventoCTe(m_c, proc, proc.DocumentElement, pRet);
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

/// <summary>
/// One pass of each NF-e monitor that the desktop host runs (NFLNFE_MONITORRVINFE_WK*), the native
/// halves of which are not in the repository, in managed code over the monitors' own members:
/// - emission (CEmissaoNFeServico): takes the RVINFe requests of the watched folder into the control
///   folder (ListarArquivosNovos, MoverArquivosParaControle), sorts them by batch (OrdenarPorLote) and per emission type (FiltrarPorTipoEmissao) checks, signs, validates
///   and transmits each as its ControleExecucao says; an authorized NF-e goes as {chNFe}-procNFe.xml to
///   the NF-e folder (@1200 of the folders record) with the finished request, and asks there for its
///   distribution, printing and storage (the .dat markers); a failed request goes to the log folder (GravarLogErro).
///   The portal's billing decides whether NF-e may be transmitted (GetStatusBloqueioNFe) and is told
///   each authorized NF-e (GuardaUtilizacaoNFe).
/// - distribution, printing, storage: when their marker is in the NF-e folder, each {chNFe}-procNFe.xml
///   that they have not handled yet is e-mailed (template NFeEmail.eml of the root folder, fields filled by
///   ReplaceXPathFields), printed (print rules of NFeWKConfig.xml, DANFE stand-in) or stored on the
///   portal (CWSDL_FENRIVIO.GuardaNFe); each writes {chNFe}-procNFe.xml.{email,danfe,portal}.log.
/// Call settings come from wsdl.dat of the root folder (LoadWebServiceSettings into the monitor).
/// </summary>
internal unsafe class CMonitorNFe
{
	private const string SufixoNFe = "-procNFe.xml";
	/// <summary>Batch layout of the library's authorization services and their reply parsers (nfeAutorizacao310, LerRetEnviNFe).</summary>
	private const string sVersao = "3.10";

	/// <summary>Root folder (@0): wsdl.dat, NFeWKConfig.xml, NFeEmail.eml.</summary>
	public tagREG_RAIZ_DIRETORIOS_NFSNFEPS* m_pRegDiretoriosRaiz;
	/// <summary>NF-e folder (@1200): the authorized NF-e and the markers.</summary>
	public tagREG_NFE_DIRETORIOS_NFSNFEPS* m_pRegDiretoriosNFe;
	/// <summary>Connection: temporary, XML and schema folders, certificate file.</summary>
	public CConexaoWebServiceNFeBase* m_pConexao;
	/// <summary>SMTP account: port @690, host @1900, user @2200, password @2500, sender @2800, secure @3100.</summary>
	public tagREG_NFE_MESTRE_NFSNFEPS* m_pRegMestreNFe;
	public string m_sSenhaCertificado = "";
	/// <summary>Address of the tax authority's services; the service name is appended.</summary>
	public string m_sEnderecoSefaz = "";
	public sbyte m_cAmbiente = 2;
	public string m_sEnderecoPortal = "";
	public string m_sEnderecoFaturamento = "";
	public string m_sUsuarioPortal = "";
	public string m_sSenhaPortal = "";

	private string PastaNFe => new string((sbyte*)m_pRegDiretoriosNFe + 1200);

	private string PastaRaiz => new string((sbyte*)m_pRegDiretoriosRaiz);

	private static bool Sim(XmlNode node) => node != null && node.InnerText.Trim() == "1";

	#region Emissão

	/// <summary>One pass of the emission monitor; returns how many requests it handled.</summary>
	public int ExecutarEmissao(CEmissaoNFeServico* c)
	{
		var b = (CNFeWKBase*)c;
		Module1.LoadWebServiceSettings(b, m_pRegDiretoriosRaiz);
		Module1.MoverArquivosParaControle(c, Module1.ListarArquivosNovos(c));
		var lista = new List<CWKRadarRVINFeXMLData>();
		foreach (FileInfo fi in new DirectoryInfo(new string(c->sPastaControle)).GetFiles("RVINFe_Ctrl*.xml"))
		{
			if (Module1.ParadaSolicitada((CAutoRun*)c) || Module1.ArquivoPermaneceEmUso(c, fi.FullName))
				continue;
			var ctrl = new CWKRadarRVINFeXMLData { m_fi = fi, m_xmlDoc = new XmlDocument { PreserveWhitespace = true } };
			try
			{
				ctrl.m_xmlDoc.Load(fi.FullName);
				ctrl.m_idLote = ctrl.m_xmlDoc.DocumentElement["idLote"].InnerText;
			}
			catch (Exception ex)
			{
				Module1.GravarLogErro(c, fi, "Solicitação de NF-e inválida", ex.Message);
				continue;
			}
			lista.Add(ctrl);
		}
		lista = Module1.OrdenarPorLote(c, lista);
		int n = 0;
		foreach (string tpEmis in lista.Select(Module1.GetTipoEmissao).Distinct().ToList())
		{
			foreach (CWKRadarRVINFeXMLData ctrl in Module1.FiltrarPorTipoEmissao(c, lista, tpEmis))
			{
				if (Module1.ParadaSolicitada((CAutoRun*)c))
					break;
				try
				{
					Emitir(c, ctrl);
				}
				catch (Exception ex)
				{
					ctrl.m_xmlDoc.Save(ctrl.m_fi.FullName);	// the log keeps what was signed and answered
					Module1.GravarLogErro(c, ctrl.m_fi, "Erro na emissão da NF-e", ex.Message);
				}
				ctrl.Dispose();
				n++;
			}
		}
		return n;
	}

	private void Emitir(CEmissaoNFeServico* c, CWKRadarRVINFeXMLData ctrl)
	{
		var b = (CNFeWKBase*)c;
		XmlDocument doc = ctrl.m_xmlDoc;
		var nfe = (XmlElement)Module1.SelecionarNo(doc, "NFe", Module1.NameSpaceNFe(), "/descendant::NFe:NFe");
		if (nfe == null || Module1.GetEnviosSefazNode(b, doc) == null)
			throw new Exception("Não há NF-e em EnviosSefaz");
		Module1.ValidarPreenchimentoCampos(c, nfe);
		var docNFe = new XmlDocument { PreserveWhitespace = true };
		docNFe.AppendChild(docNFe.ImportNode(nfe, true));
		var cfg = Configuracao(b);
		if (Sim(Module1.GetAssinarNode(b, doc)))
			Module1.AssinarDocumento(m_pConexao, docNFe, new X509Certificate2(Module1.GetCertificado(*m_pConexao, ref cfg), m_sSenhaCertificado, X509KeyStorageFlags.MachineKeySet));
		if (Sim(Module1.GetValidarNode(b, doc)) && !Module1.ValidarXML(m_pConexao, docNFe.DocumentElement, out string sErros))
			throw new Exception(sErros);
		nfe.ParentNode.ReplaceChild(doc.ImportNode(docNFe.DocumentElement, true), nfe);

		string sChave = docNFe.DocumentElement.GetElementsByTagName("infNFe")[0].Attributes["Id"].Value.Substring(3);
		if (Sim(Module1.GetTransmitirLoteNode(b, doc)) || Sim(Module1.GetEnviarNFCeNode(b, doc)))
			Transmitir(b, doc, docNFe, sChave, ctrl.m_idLote, cfg);

		Directory.CreateDirectory(PastaNFe);
		doc.Save(Path.Combine(PastaNFe, ctrl.m_fi.Name.Replace("RVINFe_Ctrl", "RVINFe")));
		File.Delete(ctrl.m_fi.FullName);
	}

	/// <summary>
	/// Sends the batch of one NF-e (after the portal's billing allows it; an NFC-e, EnviarNFCe, in a
	/// synchronous batch), queries its receipt when the request says so, keeps the replies in
	/// RetornosSefaz; an authorized NF-e is written as nfeProc and its distribution, printing and storage
	/// are requested.
	/// </summary>
	private void Transmitir(CNFeWKBase* b, XmlDocument doc, XmlDocument docNFe, string sChave, string sIdLote, tagREG_REG_WSDL_CFG_NFSNFEPS cfg)
	{
		using (var faturamento = Portal<CWSDL_WKPORTAL_Faturamento>(b, m_sEnderecoFaturamento))
		{
			var status = faturamento.GetStatusBloqueioNFe(new nflwcf.WKPortalFaturamento.ParametrosBloqueioNFe { Xml = docNFe.OuterXml });
			if (status == null || status.Bloqueado)
				throw new Exception("Emissão de NF-e bloqueada pelo Portal: " + status?.Mensagem);
		}
		XmlNode timeout = Module1.GetTimeoutTransmitirLoteNode(b, doc);
		if (timeout != null && timeout.InnerText.Length > 0)
			cfg.ulVersao = Convert.ToUInt32(timeout.InnerText);
		int iUF = Convert.ToInt32(sChave.Substring(0, 2));
		string sArquivoNFe = Path.Combine(new string(m_pConexao->m_szPathTemp), sChave + "-nfe.xml");
		docNFe.Save(sArquivoNFe);

		XmlNode retornos = Module1.GetRetornosSefazNode(b, doc) ?? doc.DocumentElement.AppendChild(doc.CreateElement("RetornosSefaz"));
		var pRet = (tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS));
		try
		{
			*pRet = default(tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS);
			Sefaz(b, "NfeAutorizacao", cfg).AutorizarLote(iUF, sVersao, sIdLote, Sim(Module1.GetEnviarNFCeNode(b, doc)), new[] { sArquivoNFe }, pRet);
			Guardar(retornos, Module1.gerarNomeArquivoXmlRetornoLote(m_pConexao, sIdLote));
			string sRecibo = new string(&pRet->Versionamento.xNomeTAGDescRespostaErroRecife);
			if (pRet->Versionamento.req_ced_orgao_erro == 103 && Sim(Module1.GetConsultarReciboNode(b, doc)))
			{
				*pRet = default(tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS);
				Sefaz(b, "NfeRetAutorizacao", cfg).ConsultarRecibo(iUF, sVersao, sRecibo, pRet);
				Guardar(retornos, Module1.gerarNomeArquivoXmlProtocoloConsultaRecibo(m_pConexao, sRecibo));
			}
			if (pRet->Versionamento.req_ced_orgao_erro == 103)
				return;
			int cStat = pRet->Versionamento.itgna_ced_orgao_erro;
			if (!NFFunctions.stbNFAutorizada_1(cStat) && !NFFunctions.stbNFe_NFAutorizada_e_DenegadaOuUsoDenegado(cStat))
				throw new Exception(cStat != 0 ? cStat + " - " + new string(&pRet->dfe_id.cDigito2)
					: pRet->Versionamento.req_ced_orgao_erro + " - " + new string(&pRet->xDescErro));
		}
		finally
		{
			System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)pRet);
		}

		XmlDocument proc = new WKRVINFeDocument(doc).Monta_procNFe();
		Directory.CreateDirectory(PastaNFe);
		proc.Save(Path.Combine(PastaNFe, sChave + SufixoNFe));
		using (var faturamento = Portal<CWSDL_WKPORTAL_Faturamento>(b, m_sEnderecoFaturamento))
			faturamento.GuardaUtilizacaoNFe(new nflwcf.WKPortalFaturamento.DadosUtilizacaoNFe { Xml = proc.OuterXml });
		Module1.CreateDistributeRequest(b, m_pRegDiretoriosNFe);
		Module1.CreatePrintRequest(b, m_pRegDiretoriosNFe);
		Module1.CreateStoreRequest(b, m_pRegDiretoriosNFe);
	}

	private static void Guardar(XmlNode retornos, string sArquivo)
	{
		var ret = new XmlDocument { PreserveWhitespace = true };
		ret.Load(sArquivo);
		retornos.AppendChild(retornos.OwnerDocument.ImportNode(ret.DocumentElement, true));
	}

	/// <summary>Call settings from the monitor's wsdl.dat values (timeout @68, tries @72, ignore server certificate @77, Expect100Continue @79).</summary>
	private tagREG_REG_WSDL_CFG_NFSNFEPS Configuracao(CNFeWKBase* b)
	{
		byte* p = (byte*)b;
		return new tagREG_REG_WSDL_CFG_NFSNFEPS
		{
			sServicoSEFAZ = m_sSenhaCertificado, ulVersao = (uint)*(int*)(p + 68), ulTimeOut = (uint)*(int*)(p + 72),
			bForceSoap12 = *(sbyte*)(p + 77), bUsarComplementoSSL = *(sbyte*)(p + 79),
			sCidadeUF = "", sCidade = "", sUF = "", sProxy = "",
		};
	}

	/// <summary>The service by its WSDL (in the schema folder) when wsdl.dat sets WSDLDinamico (@78), else the static proxies.</summary>
	private CServicoSEFAZ Sefaz(CNFeWKBase* b, string sServico, tagREG_REG_WSDL_CFG_NFSNFEPS cfg)
	{
		string sWsdl = *((sbyte*)b + 78) == 1 ? sServico + ".wsdl" : "";
		return new CServicoSEFAZ(m_pConexao, new CNFE_WebService(m_cAmbiente, 0, 0, "", sServico, m_sEnderecoSefaz + sServico, sWsdl), cfg, 0);
	}

	private T Portal<T>(CNFeWKBase* b, string sURI) where T : CWSDL_SEFAZ, new()
	{
		byte* p = (byte*)b;
		return new T
		{
			m_sURI = sURI, m_iTimeOut = *(int*)(p + 68), m_iQuantidadeTentativas = *(int*)(p + 72),
			m_bIgnorar_ServerCertificate = *(sbyte*)(p + 77) == 1, m_Expect100Continue = *(sbyte*)(p + 79) == 1,
			m_ProtocoloDeSeguranca = SecurityProtocolType.Tls12,
			m_sProxyServer = "", m_sProxyServer_Usuario = "", m_sProxyServer_Senha = "", m_sProxyServer_Dominio = "",
		};
	}

	#endregion

	/// <summary>The authorized NF-e of the NF-e folder that this job has not handled yet (no {file}.{job}.log).</summary>
	private IEnumerable<string> Pendentes(string sTarefa)
	{
		if (!Directory.Exists(PastaNFe))
			return new string[0];
		return Directory.GetFiles(PastaNFe, "*" + SufixoNFe).Where(a => !File.Exists(a + "." + sTarefa + ".log")).OrderBy(a => a).ToList();
	}

	private static XmlDocument Ler(string sArquivo)
	{
		var doc = new XmlDocument { PreserveWhitespace = true };
		doc.Load(sArquivo);
		return doc;
	}

	/// <summary>One pass of the distribution monitor: e-mails each pending NF-e to the recipients that the template names.</summary>
	public int ExecutarDistribuicao(CDistribuicaoNFeServico* c)
	{
		var b = (CNFeWKBase*)c;
		if (!Module1.ExisteSolicitacaoDistribuicao(b, m_pRegDiretoriosNFe))
			return 0;
		Module1.ApagarSolicitacaoDistribuicao(b, m_pRegDiretoriosNFe);
		int n = 0;
		foreach (string sArquivo in Pendentes("email"))
		{
			if (Module1.ParadaSolicitada((CAutoRun*)c))
				break;
			XmlDocument proc = Ler(sArquivo);
			CDO.IMessage modelo = Modelo();
			string sURL = null;
			if (Module1.GetUrlSefaz(b, proc, ref sURL) < 0)
				sURL = null;
			string sPara = Module1.ReplaceXPathFields(b, modelo.To, proc, sURL).Trim();
			if (sPara.Length == 0)
				continue;
			byte* m = (byte*)m_pRegMestreNFe;
			string sDe = Module1.ReplaceXPathFields(b, modelo.From, proc, sURL).Trim();
			using (var mensagem = new MailMessage { From = new MailAddress(sDe.Length > 0 ? sDe : new string((sbyte*)(m + 2800))), Subject = Module1.ReplaceXPathFields(b, modelo.Subject, proc, sURL), Body = Module1.ReplaceXPathFields(b, modelo.HTMLBody, proc, sURL), IsBodyHtml = true })
			using (var smtp = new SmtpClient(new string((sbyte*)(m + 1900)), *(ushort*)(m + 690)) { EnableSsl = *(sbyte*)(m + 3100) == 1 })
			{
				mensagem.To.Add(sPara.Replace(';', ','));
				mensagem.Attachments.Add(new Attachment(sArquivo));
				string sUsuario = new string((sbyte*)(m + 2200));
				if (sUsuario.Length > 0)
					smtp.Credentials = new NetworkCredential(sUsuario, new string((sbyte*)(m + 2500)));
				smtp.Send(mensagem);
			}
			File.WriteAllText(sArquivo + ".email.log", string.Format("{0:yyyy-MM-ddTHH:mm:ss} enviado a {1}\r\n", DateTime.Now, sPara));
			n++;
		}
		return n;
	}

	/// <summary>The e-mail template NFeEmail.eml of the root folder, read as the library reads its templates (CDO).</summary>
	private CDO.IMessage Modelo()
	{
		string sModelo = Path.Combine(PastaRaiz, "NFeEmail.eml");
		CDO.IMessages mensagens = new CDO.DropDirectoryClass().GetMessages(PastaRaiz);
		foreach (CDO.IMessage mensagem in mensagens)
			if (mensagens.get_FileName(mensagem) == sModelo)
				return mensagem;
		throw new CNFSAUTOException("Não foi possível abrir o arquivo modelo", -2147024894);
	}

	/// <summary>One pass of the printing monitor: each pending NF-e goes to the DANFE with the options of the first print rule that matches it.</summary>
	public int ExecutarImpressao(CImpressaoNFeServico* c)
	{
		var b = (CNFeWKBase*)c;
		if (!Module1.ExisteSolicitacaoImpressao(b, m_pRegDiretoriosNFe))
			return 0;
		Module1.ApagarSolicitacaoImpressao(b, m_pRegDiretoriosNFe);
		int n = 0;
		byte* reg = (byte*)System.Runtime.InteropServices.Marshal.AllocHGlobal(CGeradorDANFETexto.TamanhoRegistro);
		try
		{
			foreach (string sArquivo in Pendentes("danfe"))
			{
				if (Module1.ParadaSolicitada((CAutoRun*)c))
					break;
				XmlDocument proc = Ler(sArquivo);
				for (int i = 0; i < CGeradorDANFETexto.TamanhoRegistro; i++) reg[i] = 0;
				*(int*)(reg + 4022) = 1;
				var nfe = (XmlElement)Module1.SelecionarNo(proc, "NFe", Module1.NameSpaceNFe(), "/NFe:nfeProc/NFe:NFe");
				int iRegra = Module1.ApplyPrintRules(b, nfe, (tagREG_GERADANFE_NFSNFEPS*)reg, m_pRegDiretoriosRaiz);
				string sSaida = CGeradorDANFETexto.Gerar(proc, (tagREG_GERADANFE_NFSNFEPS*)reg, sArquivo + ".danfe.txt");
				File.WriteAllText(sArquivo + ".danfe.log", string.Format("{0:yyyy-MM-ddTHH:mm:ss} {1}; {2}\r\n", DateTime.Now, iRegra == 1 ? "regra de impressão aplicada" : "nenhuma regra de impressão", sSaida));
				n++;
			}
		}
		finally
		{
			System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)reg);
		}
		return n;
	}

	/// <summary>
	/// One pass of the storage monitor: each pending NF-e goes to the portal (GuardaNFe); the portal's
	/// answer (ObterDescricaoResultado) is written to {file}.portal.log; for one not taken (other than Ok or already received)
	/// it goes to {file}.portal.erro.log instead, so that NF-e stays pending and the next pass sends it again.
	/// </summary>
	public int ExecutarArmazenamento(CWKPortalArmazenamento* c)
	{
		var b = (CNFeWKBase*)c;
		if (!Module1.ExisteSolicitacaoArmazenamento(b, m_pRegDiretoriosNFe))
			return 0;
		Module1.ApagarSolicitacaoArmazenamento(b, m_pRegDiretoriosNFe);
		Module1.LoadWebServiceSettings(b, m_pRegDiretoriosRaiz);
		int n = 0;
		foreach (string sArquivo in Pendentes("portal"))
		{
			if (Module1.ParadaSolicitada((CAutoRun*)c))
				break;
			nflwcf.FenriVio.ResultadoGuardaNFe r;
			string sTexto;
			try
			{
				using (var portal = Portal<CWSDL_FENRIVIO>(b, m_sEnderecoPortal))
					r = portal.GuardaNFe(m_sUsuarioPortal, m_sSenhaPortal, new nflwcf.FenriVio.DadosXmlNFe { Xml = File.ReadAllText(sArquivo) });
				sTexto = Module1.ObterDescricaoResultado(c, (nflwcf.WKPortal.ResultadoGuardaNFe)(int)r);
			}
			catch (Exception ex)
			{
				r = nflwcf.FenriVio.ResultadoGuardaNFe.Erro;
				sTexto = ex.Message;
			}
			string sLinha = string.Format("{0:yyyy-MM-ddTHH:mm:ss} {1} - {2}\r\n", DateTime.Now, (int)r, sTexto);
			if (r == nflwcf.FenriVio.ResultadoGuardaNFe.Ok || r == nflwcf.FenriVio.ResultadoGuardaNFe.JaRecebido)
			{
				File.AppendAllText(sArquivo + ".portal.log", sLinha);
				n++;
			}
			else
				File.AppendAllText(sArquivo + ".portal.erro.log", sLinha);
		}
		return n;
	}
}

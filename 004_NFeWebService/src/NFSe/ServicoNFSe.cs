using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Protocols;
using System.Xml;

/// <summary>
/// What the native NFS-e connection objects (CConexaoNFSeBase and its city classes) hold beyond the
/// bytes that Module1 reads: their virtual dispatch, whose vtables are in the missing native half. Each
/// object is a block of unmanaged memory laid out as the code's offsets say (flag @32, folders @44/@2744,
/// master record @5444, IBGE code @9512, certificate choice @9516, parameters @9608/@9638); this class
/// knows, for each such block, its provider family, the city's address and certificate, and the city's
/// own members: how a message reaches the service (the city's proxy), and the TratarMensagemEnvio /
/// TratarMensagemRetorno / ConsultarSituacaoLote overrides that the code holds for it.
/// </summary>
internal sealed unsafe class ServicoNFSe
{
	/// <summary>The operations, numbered as the code's reply rewriters number them (iEnum).</summary>
	internal const int EnviarLote = 0, ConsultarLote = 1, ConsultarSituacaoLote = 2, ConsultarNfsePorRps = 3, CancelarNfse = 4;

	private const int Tamanho = 9938;
	private static readonly Dictionary<IntPtr, ServicoNFSe> s_Conexoes = new Dictionary<IntPtr, ServicoNFSe>();

	internal string Familia;
	/// <summary>The family whose steps the city takes (the DSF cities share DSF's; else the family itself).</summary>
	internal string Grupo;
	internal IntPtr Conexao;
	internal string Url;
	internal X509Certificate2 Certificado;
	/// <summary>Namespace of the ABRASF messages the family builders write.</summary>
	internal string Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
	/// <summary>The city's call of one operation (its proxy); null for an operation the city does not offer.</summary>
	internal Func<int, string, string> Chamar;
	internal Func<int, string, string> TratarEnvio = (op, s) => s;
	internal Func<int, string, string> TratarRetorno = (op, s) => s;
	/// <summary>The city's ConsultarSituacaoLote: true when the reference now holds the batch reply.</summary>
	internal ConsultaSituacao ConsultarSituacao;
	internal Action<XmlElement, string> DefinirIdLote = (e, n) => { };
	internal delegate bool ConsultaSituacao(ref string sXmlConsultaSituacao);

	internal static ServicoNFSe De(void* c)
	{
		if (!s_Conexoes.TryGetValue((IntPtr)c, out ServicoNFSe s))
			throw new CNFSAUTOException("Conexão NFS-e não registrada.", -2147467259);
		return s;
	}

	/// <summary>
	/// Makes a connection object of a provider family (the cases of Configurar), as the host's city
	/// factory does: zeroed, the master record's timeout in seconds, the city's IBGE code.
	/// </summary>
	internal static void* Criar(string familia, string url, X509Certificate2 certificado, int iCodigoMunicipio = 0, int iTimeoutSegundos = 30)
	{
		byte* c = (byte*)Marshal.AllocHGlobal(Tamanho);
		for (int i = 0; i < Tamanho; i++) c[i] = 0;
		*(int*)(c + 5444) = iTimeoutSegundos;
		*(int*)(c + 9512) = iCodigoMunicipio;
		var s = new ServicoNFSe { Conexao = (IntPtr)c, Familia = familia, Grupo = familia, Url = url, Certificado = certificado };
		s_Conexoes[(IntPtr)c] = s;
		try { s.Configurar(c); }
		catch { Liberar(c); throw; }
		return c;
	}

	internal static void Liberar(void* c)
	{
		s_Conexoes.Remove((IntPtr)c);
		Marshal.FreeHGlobal((IntPtr)c);
	}

	/// <summary>One call through the city's service: its message hook, then its proxy; the reply as the city sends it.</summary>
	internal static string Chamada(CConexaoNFSeBase* c, int iOperacao, string sMensagem)
	{
		ServicoNFSe s = De(c);
		if (s.Chamar == null)
			throw new CNFSAUTOException("Não existe esse serviço para esta prefeitura.");
		return s.Chamar(iOperacao, s.TratarEnvio(iOperacao, sMensagem));
	}

	/// <summary>The city's reply rewritten into the standard reply that the steps parse (TratarMensagemRetorno).</summary>
	internal static string Tratar(void* c, int iOperacao, string sResposta)
	{
		return string.IsNullOrEmpty(sResposta) ? sResposta : De(c).TratarRetorno(iOperacao, sResposta);
	}

	private void Configurar(byte* c)
	{
		switch (Familia)
		{
			case "abrasf": Chamar = Postar; break;
			case "dourados":
				Servicos(Module1.CriarServico((CConexaoDourados*)c), (sv, op, m) => op == EnviarLote ? Module1.EnviarLote((CConexaoDourados*)c, sv, m) : op == ConsultarLote ? Module1.ConsultarLote((CConexaoDourados*)c, sv, m)
					: op == ConsultarNfsePorRps ? Module1.ConsultarNFSePorRps((CConexaoDourados*)c, sv, m) : Module1.CancelarNFSe((CConexaoDourados*)c, sv, m));
				break;
			case "novohamburgo":
				Servicos(Module1.CriarServico((CConexaoNovoHamburgo*)c), (sv, op, m) => op == EnviarLote ? Module1.EnviarLote((CConexaoNovoHamburgo*)c, sv, m) : op == ConsultarLote ? Module1.ConsultarLote((CConexaoNovoHamburgo*)c, sv, m)
					: op == ConsultarNfsePorRps ? Module1.ConsultarNFSePorRps((CConexaoNovoHamburgo*)c, sv, m) : Module1.CancelarNFSe((CConexaoNovoHamburgo*)c, sv, m));
				break;
			case "praiagrande":
				Servicos(Module1.CriarServico((CConexaoPraiaGrande*)c), (sv, op, m) => op == EnviarLote ? Module1.EnviarLote((CConexaoPraiaGrande*)c, sv, m) : op == ConsultarLote ? Module1.ConsultarLote((CConexaoPraiaGrande*)c, sv, m)
					: op == ConsultarNfsePorRps ? Module1.ConsultarNFSePorRps((CConexaoPraiaGrande*)c, sv, m) : Module1.CancelarNFSe((CConexaoPraiaGrande*)c, sv, m));
				break;
			case "santamaria":
				Servicos(Module1.ServicoSantaMaria((CConexaoSantaMaria*)c), (sv, op, m) => op == EnviarLote ? Module1.EnviarLoteRpsSantaMaria((CConexaoSantaMaria*)c, sv, m)
					: op == ConsultarLote ? Module1.ConsultarLoteRpsSantaMaria((CConexaoSantaMaria*)c, sv, m)
					: op == ConsultarNfsePorRps ? Module1.ConsultarNfsePorRpsSantaMaria((CConexaoSantaMaria*)c, sv, m) : Module1.CancelarNfseSantaMaria((CConexaoSantaMaria*)c, sv, m));
				break;
			case "maracanau":
				Chamar = Postar;
				Namespace = Module1.ObterNamespace((CConexaoMaracanau*)c);
				DefinirIdLote = (e, n) => Module1.DefinirIdLote((CConexaoMaracanau*)c, e, n);
				TratarRetorno = (op, s) => Module1.TratarMensagemRetorno((CConexaoMaracanau*)c, s, op);
				break;
			case "fisslex":
				Chamar = Postar;
				Namespace = Module1.ObterNamespace((CConexaoFisslex*)c);
				DefinirIdLote = (e, n) => Module1.DefinirIdLote((CConexaoFisslex*)c, e, n);
				TratarRetorno = (op, s) => op == ConsultarLote ? Module1.TratarRetornoConsultaLoteFisslex((CConexaoFisslex*)c, s) : op == ConsultarNfsePorRps ? Module1.TratarRetornoConsultaNFSePorRpsFisslex((CConexaoFisslex*)c, s) : Module1.TratarRetornoPorOperacaoFisslex((CConexaoFisslex*)c, s, op);
				ConsultarSituacao = (ref string s) => Module1.ConsultarSituacaoLote((CConexaoFisslex*)c, ref s, ConsultarSituacaoLote);
				break;
			case "ginfes":
				Chamar = Postar;
				Namespace = Module1.GinfesGetNamespaceEnvio((CConexaoGinfes*)c);
				DefinirIdLote = (e, n) => Module1.GinfesSetAtributosLote((CConexaoGinfes*)c, e, n);
				TratarRetorno = (op, s) => Module1.GinfesRemoverPrefixosNamespace((CConexaoGinfes*)c, s);
				ConsultarSituacao = (ref string s) => Module1.GinfesConsultarSituacaoLote((CConexaoGinfes*)c, ref s);
				break;
			case "cachoeiro":
				Chamar = Postar;
				Namespace = Module1.ObterNamespace((CConexaoCachoeiro*)c);
				DefinirIdLote = (e, n) => Module1.DefinirIdLote((CConexaoCachoeiro*)c, e, n);
				TratarEnvio = (op, s) => { string cab = ""; return Module1.TratarMensagemEnvio((CConexaoCachoeiro*)c, s, op, ref cab); };
				ConsultarSituacao = (ref string s) => Module1.ConsultarSituacaoLote((CConexaoCachoeiro*)c, ref s);
				break;
			case "abrasf200":
				Chamar = Postar;
				Namespace = Module1.ObterNamespace((CConexaoBrodowski*)c);
				break;
			case "issnet":
				var issnet = new NFSeWebService.GO.AparecidaGoiania { Url = Url };
				Module1.ConfigurarServico(issnet, Certificado, Module1.ObterRegistroMestre((CConexaoNFSeBase*)c));
				Namespace = Module1.ObterNamespace((CConexaoISSNetOnline*)c);
				DefinirIdLote = (e, n) => Module1.DefinirIdLote((CConexaoISSNetOnline*)c, e, n);
				TratarRetorno = (op, s) => op == EnviarLote ? Module1.TratarRetornoEnvioLote((CConexaoISSNetOnline*)c, s) : op == ConsultarNfsePorRps ? Module1.TratarRetornoConsultaNFSePorRps((CConexaoISSNetOnline*)c, s) : Module1.TratarRetornoPorOperacao((CConexaoISSNetOnline*)c, s, op);
				Chamar = (op, s) => op == EnviarLote ? issnet.RecepcionarLoteRps(s) : op == ConsultarLote ? issnet.ConsultarLoteRps(s)
					: op == ConsultarSituacaoLote ? issnet.ConsultarSituacaoLoteRPS(s) : op == ConsultarNfsePorRps ? issnet.ConsultarNFSePorRPS(s) : issnet.CancelarNfse(s);
				break;
			case "dsf":
			case "campinas":
				LoteRps(new nflwcf.Campinas_Pro.LoteRpsService(), (sv, op, m) => op == EnviarLote ? Module1.EnviarLote((CConexaoCampinas*)c, sv, m) : op == ConsultarLote ? Module1.ConsultarLote((CConexaoCampinas*)c, sv, m)
					: op == ConsultarNfsePorRps ? Module1.ConsultarNFSePorRps((CConexaoCampinas*)c, sv, m) : Module1.CancelarNFSe((CConexaoCampinas*)c, sv, m));
				break;
			case "belem":
				LoteRps(new nflwcf.Belem_Pro.LoteRpsService(), (sv, op, m) => op == EnviarLote ? Module1.EnviarLote((CConexaoBelem*)c, sv, m) : op == ConsultarLote ? Module1.ConsultarLote((CConexaoBelem*)c, sv, m)
					: op == ConsultarNfsePorRps ? Module1.ConsultarNFSePorRps((CConexaoBelem*)c, sv, m) : Module1.CancelarNFSe((CConexaoBelem*)c, sv, m));
				break;
			case "campogrande":
				LoteRps(new nflwcf.CampoGrande_Pro.LoteRpsService(), (sv, op, m) => op == EnviarLote ? Module1.EnviarLote((CConexaoCampoGrande*)c, sv, m) : op == ConsultarLote ? Module1.ConsultarLote((CConexaoCampoGrande*)c, sv, m)
					: op == ConsultarNfsePorRps ? Module1.ConsultarNFSePorRps((CConexaoCampoGrande*)c, sv, m) : Module1.CancelarNFSe((CConexaoCampoGrande*)c, sv, m));
				break;
			case "saoluis":
				LoteRps(new SaoLuis_Pro.LoteRpsService(), (sv, op, m) => op == EnviarLote ? Module1.EnviarLoteRpsSaoLuis((CConexaoSaoLuis*)c, sv, m) : op == ConsultarLote ? Module1.ConsultarLoteRpsSaoLuis((CConexaoSaoLuis*)c, sv, m)
					: op == ConsultarNfsePorRps ? Module1.ConsultarNfsePorRpsSaoLuis((CConexaoSaoLuis*)c, sv, m) : Module1.CancelarNfseSaoLuis((CConexaoSaoLuis*)c, sv, m));
				break;
			case "ipm":
				Chamar = (op, s) => op == EnviarLote ? EnviarArquivoIPM((CConexaoIPM*)c, s) : Module1.cax((CConexaoNFSeBase*)c, s);
				break;
			case "caxias":
				Namespace = Module1.ObterNamespace((CConexaoCaxias*)c);
				Chamar = (op, s) => op == EnviarLote || op == ConsultarLote ? Postar(op, s) : Module1.cay((CConexaoNFSeBase*)c, s);
				break;
			case "saopaulo":
				Namespace = Module1.NameSpaceEnvioSaoPaulo((CConexaoSaoPaulo*)c);
				Chamar = Postar;
				break;
			case "itajai":
				var itajai = new NFSeWebService.SC.Itajai { Url = Url };
				Module1.ConfigurarServico(itajai, Certificado, Module1.ObterRegistroMestre((CConexaoNFSeBase*)c));
				Namespace = Module1.ObterNamespace((CConexaoItajai*)c);
				Chamar = (op, s) => op == EnviarLote ? itajai.RecepcionarLoteRps(s) : op == ConsultarLote ? itajai.ConsultarLoteRps(s)
					: op == ConsultarSituacaoLote ? itajai.ConsultarSituacaoLoteRps(s) : op == ConsultarNfsePorRps ? itajai.ConsultarNfsePorRps(s) : itajai.CancelarNfse(s);
				break;
			case "recife":
				var recife = new NFSeWebService.PE.Recife { Url = Url };
				Module1.ConfigurarServico(recife, Certificado, Module1.ObterRegistroMestre((CConexaoNFSeBase*)c));
				Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
				Chamar = (op, s) => op == EnviarLote ? recife.RecepcionarLoteRps(s) : op == ConsultarLote ? recife.ConsultarLoteRps(s)
					: op == ConsultarSituacaoLote ? recife.ConsultarSituacaoLoteRps(s) : op == ConsultarNfsePorRps ? recife.ConsultarNfsePorRps(s) : recife.CancelarNfse(s);
				break;
			case "canoas":
				NFSeWebService.RS.WSDL_ABACO.cAmbiente = 2;
				var canoas = new NFSeWebService.RS.Canoas();
				var mestre = Module1.ObterRegistroMestre((CConexaoNFSeBase*)c);
				Namespace = Module1.ObterNamespace((CConexaoCanoas*)c);
				DefinirIdLote = (e, n) => Module1.DefinirIdLote((CConexaoCanoas*)c, e, n);
				TratarEnvio = (op, s) => { string cab = ""; return Module1.TratarMensagemEnvio((CConexaoCanoas*)c, s, op, ref cab); };
				ConsultarSituacao = (ref string s) => Module1.ConsultarSituacaoLote((CConexaoCanoas*)c, ref s);
				Chamar = (op, s) => op == EnviarLote ? canoas.RecepcionarLoteRps(Cabecalho(), s, Certificado, mestre) : op == ConsultarLote ? canoas.ConsultarLoteRps(Cabecalho(), s, Certificado, mestre)
					: op == ConsultarSituacaoLote ? canoas.ConsultarSituacaoLoteRps(Cabecalho(), s, Certificado, mestre) : op == ConsultarNfsePorRps ? canoas.ConsultarNfsePorRps(Cabecalho(), s, Certificado, mestre)
					: canoas.CancelarNfse(Cabecalho(), s, Certificado, mestre);
				break;
			case "betha":
				Chamar = Postar;
				Namespace = Module1.NameSpaceEnvioFlyeNota((CConexaoFlyeNota*)c);
				DefinirIdLote = (e, n) => Module1.AtributoLoteFlyeNota((CConexaoFlyeNota*)c, e, n);
				TratarRetorno = (op, s) => op == EnviarLote ? Module1.RespostaEnviarLoteRpsFlyeNota((CConexaoFlyeNota*)c, s)
					: op == ConsultarLote ? "<ConsultarLoteRpsResposta>" + Module1.RespostaConsultarLoteRpsFlyeNota((CConexaoFlyeNota*)c, s) + "</ConsultarLoteRpsResposta>"
					: op == ConsultarSituacaoLote ? "<ConsultarSituacaoLoteRpsResposta>" + Module1.RespostaConsultarSituacaoLoteRpsFlyeNota((CConexaoFlyeNota*)c, s) + "</ConsultarSituacaoLoteRpsResposta>"
					: op == ConsultarNfsePorRps ? "<ConsultarNfseRpsResposta>" + Module1.RespostaConsultarNfseRpsFlyeNota((CConexaoFlyeNota*)c, s) + "</ConsultarNfseRpsResposta>"
					: "<CancelarNfseResposta>" + Module1.RespostaCancelarNfseFlyeNota((CConexaoFlyeNota*)c, s) + "</CancelarNfseResposta>";
				ConsultarSituacao = (ref string s) => Module1.TrataSituacaoLoteFlyeNota((CConexaoFlyeNota*)c, ref s, ConsultarSituacaoLote);
				break;
			case "fgmaiss":
				// The FGMAISS proxy is not in the code: every call answers as a city without the service.
				Chamar = (op, s) => Module1.cbz((CConexaoNFSeBase*)c, s);
				break;
			default:
				throw new CNFSAUTOException("Prefeitura desconhecida: " + Familia, -2147467259);
		}
	}

	/// <summary>The cities on the shared asmx proxy (Servicos): the city's own members make and call it; no situation service.</summary>
	private void Servicos(SoapHttpClientProtocol servico, Func<SoapHttpClientProtocol, int, string, string> chamar)
	{
		servico.Url = Url;
		Module1.ConfigurarServico(servico, Certificado, Module1.ObterRegistroMestre((CConexaoNFSeBase*)Conexao));
		Chamar = (op, s) => op == ConsultarSituacaoLote ? Module1.caz((CConexaoNFSeBase*)Conexao, s) : chamar(servico, op, s);
	}

	/// <summary>The DSF cities (LoteRpsService): the city's own members call its proxy; no situation service.</summary>
	private void LoteRps(SoapHttpClientProtocol servico, Func<SoapHttpClientProtocol, int, string, string> chamar)
	{
		servico.Url = Url;
		Module1.ConfigurarServico(servico, Certificado, Module1.ObterRegistroMestre((CConexaoNFSeBase*)Conexao));
		Namespace = Module1.ObterNamespace((CConexaoDSF*)Conexao);
		Grupo = "dsf";
		Chamar = (op, s) => op == ConsultarSituacaoLote ? Module1.cbx((CConexaoNFSeBase*)Conexao, s) : chamar(servico, op, s);
	}

	/// <summary>Raw SOAP POST of the message (WSPostMethod): the families whose proxy the code does not hold.</summary>
	private string Postar(int iOperacao, string sMensagem)
	{
		return WSPostMethod.Post(Url, Operacoes[iOperacao], sMensagem, Certificado, Module1.ObterRegistroMestreNFSe((CConexaoNFSeBase*)Conexao));
	}

	private static readonly string[] Operacoes = { "RecepcionarLoteRps", "ConsultarLoteRps", "ConsultarSituacaoLoteRps", "ConsultarNfsePorRps", "CancelarNfse" };

	private string Cabecalho()
	{
		return "<cabecalho versao=\"1\" xmlns=\"" + Namespace + "\"><versaoDados>1.00</versaoDados></cabecalho>";
	}

	/// <summary>IPM: the message goes as the file of a multipart POST; the reply is the service's text.</summary>
	private string EnviarArquivoIPM(CConexaoIPM* c, string sMensagem)
	{
		string arquivo = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "nfseIPM_" + Guid.NewGuid().ToString("N") + ".xml");
		System.IO.File.WriteAllText(arquivo, sMensagem, System.Text.Encoding.GetEncoding("iso-8859-1"));
		try { return Module1.IPMEnviarArquivosMultipart(c, Url, new[] { arquivo }, new System.Collections.Specialized.NameValueCollection()); }
		finally { System.IO.File.Delete(arquivo); }
	}

	/// <summary>
	/// Where Canoas' fixed addresses point: the environment variable NFSE_CANOAS_ENDERECO replaces their
	/// scheme and host, keeping the operation's last path segment. Unset: the addresses stay as written.
	/// </summary>
	internal static string EnderecoCanoas(string sURL)
	{
		string endereco = Environment.GetEnvironmentVariable("NFSE_CANOAS_ENDERECO");
		if (string.IsNullOrEmpty(endereco) || sURL == null)
			return sURL;
		return endereco.TrimEnd('/') + "/" + sURL.Substring(sURL.LastIndexOf('/') + 1);
	}
}

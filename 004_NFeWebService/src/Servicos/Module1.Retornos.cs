/*
 * Copies the fields of SEFAZ query replies into native structs that the caller owns, writing
 * through raw pointers. Each public reader first checks the reply's schema with
 * ValidarTipoRetorno. It then reads XPath expressions relative to the reply's root: LerValor
 * returns text that is converted to a number, and LerTexto copies strings. The prefix passed to
 * both helpers picks the NF-e or CT-e namespace. Fields are written in the order they appear, so a
 * failure part way through leaves the earlier fields set when TrataExcecaoBasica2 receives the
 * exception and the head struct's m_pOpRetBase. The CT-e query reuses the NF-e reader by casting
 * its struct pointers.
 */
using System;
using System.Xml;

/// <summary>
/// Reply parsers that the native half held and that are not in the repository: NF-e query, CT-e query,
/// registry query and the head of the destination query and download replies. Like LerRetConsStatServNFe and LerRetInutNFe, each
/// reads the payload element (the reply document's root), writes a field only when its node has text,
/// and hands any failure, or a document of unknown schema, to TrataExcecaoBasica2.
/// </summary>
internal unsafe partial class Module1
{
	/// <summary>
	/// Bound to every prefix except "CTe", so "NFe" and any other prefix resolve to this namespace.
	/// </summary>
	private const string NsNFe = "http://www.portalfiscal.inf.br/nfe";
	private const string NsCTe = "http://www.portalfiscal.inf.br/cte";

	/// <summary>
	/// When ObterTextoNo returns null, the destination is left untouched, so a missing node keeps
	/// whatever the caller put there. Every string field passes 300 as the limit to CopiarTexto.
	/// </summary>
	private static void LerTexto(XmlDocument xmlDoc, XmlElement xmlElement, string sPrefixo, string sCaminho, sbyte* pDestino)
	{
		string s = ObterTextoNo(xmlDoc, xmlElement, sPrefixo, sPrefixo == "CTe" ? NsCTe : NsNFe, sCaminho);
		if (s != null)
			CopiarTexto(s, pDestino, 300u);
	}

	/// <summary>
	/// Picks the namespace the same way as LerTexto but returns the raw text or null, so callers
	/// convert a number only when its node exists.
	/// </summary>
	private static string LerValor(XmlDocument xmlDoc, XmlElement xmlElement, string sPrefixo, string sCaminho)
	{
		return ObterTextoNo(xmlDoc, xmlElement, sPrefixo, sPrefixo == "CTe" ? NsCTe : NsNFe, sCaminho);
	}

	/// <summary>
	/// Throwing here, before any field is written, sends a reply of unrecognised schema straight to
	/// the caller's catch block and leaves the structs untouched.
	/// </summary>
	private static void ValidarTipoRetorno(CConexaoWebServiceNFeBase* c, XmlElement xmlElement)
	{
		CNFE_TipoXML tipo = Get_TipoXML(*c, xmlElement);
		if (tipo == null || tipo.m_iTipo == Evento.EventoNFe.TpSchema.schNone)
			throw new Exception("não foi possível identificar o Schema e a versão");
	}

	/// <summary>retConsSitNFe: status of the query and its first protNFe.</summary>
	internal static void LerRetConsSitNFe(CConexaoWebServiceNFeBase* c, XmlDocument xmlDoc, XmlElement xmlElement, tagREG_NFECONSULTANF_RET_NFSNFEPS* pReg)
	{
		LerRetConsSit(c, xmlDoc, xmlElement, "NFe", pReg, &pReg->protNFe);
	}

	/// <summary>retConsSitCTe: status of the query and its first protCTe (head and protocol laid out as the NF-e query's).</summary>
	internal static void LerRetConsSitCTe(CConexaoWebServiceNFeBase* c, XmlDocument xmlDoc, XmlElement xmlElement, tagREG_CTECONSULTACT_RET_NFSNFEPS* pReg)
	{
		// Both casts depend on the CT-e head and protocol structs matching the NF-e ones field for
		// field; changing either layout alone would make the writes in LerRetConsSit land at the
		// wrong offsets.
		LerRetConsSit(c, xmlDoc, xmlElement, "CTe", (tagREG_NFECONSULTANF_RET_NFSNFEPS*)pReg, (tagREG_NFECONSULTANF_RET_PROTNFE_NFSNFEPS*)&pReg->protCTe);
	}

	/// <summary>
	/// p is both the namespace prefix and the element suffix, so "NFe" reads protNFe and chNFe,
	/// while "CTe" reads protCTe and chCTe.
	/// </summary>
	private static void LerRetConsSit(CConexaoWebServiceNFeBase* c, XmlDocument xmlDoc, XmlElement xmlElement, string p, tagREG_NFECONSULTANF_RET_NFSNFEPS* pReg, tagREG_NFECONSULTANF_RET_PROTNFE_NFSNFEPS* prot)
	{
		try
		{
			ValidarTipoRetorno(c, xmlElement);
			// For p = "CTe" the prefix becomes "./CTe:protCTe[1]/CTe:infProt/CTe:", and each
			// protocol field name is appended to it; the [1] keeps only the first protocol when
			// there are several.
			string s, inf = "./" + p + ":prot" + p + "[1]/" + p + ":infProt/" + p + ":";
			// The version loses its dot before conversion: "4.00" becomes "400" and is stored as
			// 400. Text that is not a number, or that exceeds 65535, throws and goes to the
			// handler.
			if ((s = LerValor(xmlDoc, xmlElement, p, "./@versao")) != null) pReg->versao = Convert.ToUInt16(s.Replace(".", ""));
			if ((s = LerValor(xmlDoc, xmlElement, p, "./" + p + ":tpAmb")) != null) pReg->tpAmb = (sbyte)Convert.ToInt32(s);
			if ((s = LerValor(xmlDoc, xmlElement, p, "./" + p + ":cStat")) != null) pReg->cStat = Convert.ToInt32(s);
			LerTexto(xmlDoc, xmlElement, p, "./" + p + ":verAplic", pReg->verAplic);
			LerTexto(xmlDoc, xmlElement, p, "./" + p + ":xMotivo", pReg->xMotivo);
			LerTexto(xmlDoc, xmlElement, p, "./" + p + ":cUF", pReg->cUF);
			// The head key is read only for NF-e; a CT-e reply leaves the head struct's chNFe as
			// the caller set it.
			if (p == "NFe")
				LerTexto(xmlDoc, xmlElement, p, "./NFe:chNFe", pReg->chNFe);
			if ((s = LerValor(xmlDoc, xmlElement, p, "./" + p + ":prot" + p + "[1]/@versao")) != null) prot->versao = Convert.ToUInt16(s.Replace(".", ""));
			if ((s = LerValor(xmlDoc, xmlElement, p, inf + "tpAmb")) != null) prot->tpAmb = (sbyte)Convert.ToInt32(s);
			if ((s = LerValor(xmlDoc, xmlElement, p, inf + "cStat")) != null) prot->cStat = Convert.ToInt32(s);
			if ((s = LerValor(xmlDoc, xmlElement, p, inf + "nProt")) != null) prot->nProt = (long)Convert.ToUInt64(s);
			LerTexto(xmlDoc, xmlElement, p, inf + "verAplic", prot->verAplic);
			// "ch" + p gives chNFe or chCTe, and either one is stored in the protocol struct's
			// chNFe field.
			LerTexto(xmlDoc, xmlElement, p, inf + "ch" + p, prot->chNFe);
			LerTexto(xmlDoc, xmlElement, p, inf + "dhRecbto", prot->dhRecbto);
			LerTexto(xmlDoc, xmlElement, p, inf + "digVal", prot->digVal);
			LerTexto(xmlDoc, xmlElement, p, inf + "xMotivo", prot->xMotivo);
		}
		catch (Exception ex)
		{
			TrataExcecaoBasica2(ex, c, &pReg->m_pOpRetBase);
		}
	}

	/// <summary>retConsCad: the head of infCons, then up to nMax infCad; returns how many were filled.</summary>
	internal static int LerRetConsCad(CConexaoWebServiceNFeBase* c, XmlDocument xmlDoc, XmlElement xmlElement, tagREG_NFECONSULTACADASTRO_RET_NFSNFEPS* pReg, tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS* pInfCad, int nMax)
	{
		// n counts the entries that were started and is returned even when an exception ends the
		// loop, so the caller knows how many slots may hold data.
		int n = 0;
		try
		{
			ValidarTipoRetorno(c, xmlElement);
			string s;
			if ((s = LerValor(xmlDoc, xmlElement, "NFe", "./@versao")) != null) pReg->versao = Convert.ToUInt16(s.Replace(".", ""));
			if ((s = LerValor(xmlDoc, xmlElement, "NFe", "./NFe:infCons/NFe:cStat")) != null) pReg->cStat = Convert.ToInt32(s);
			LerTexto(xmlDoc, xmlElement, "NFe", "./NFe:infCons/NFe:verAplic", pReg->verAplic);
			LerTexto(xmlDoc, xmlElement, "NFe", "./NFe:infCons/NFe:xMotivo", pReg->xMotivo);
			LerTexto(xmlDoc, xmlElement, "NFe", "./NFe:infCons/NFe:UF", pReg->UF);
			LerTexto(xmlDoc, xmlElement, "NFe", "./NFe:infCons/NFe:dhCons", pReg->dhCons);
			foreach (XmlElement infCad in SelecionarNos(xmlDoc, xmlElement, "NFe", NsNFe, "./NFe:infCons/NFe:infCad"))
			{
				// The limit is checked before a slot is taken, so at most nMax entries are
				// written. With three infCad and nMax = 2, the third is skipped and 2 is returned;
				// an nMax of zero or less fills only the head.
				if (n >= nMax)
					break;
				// n is incremented before the fields are read, so an entry whose reading throws
				// still counts in the returned total.
				tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS* p = pInfCad + n++;
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:IE", p->IE);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:CNPJ", p->CNPJ);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:CPF", p->CPF);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:UF", p->UF);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:cSit", p->cSit);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:indCredNFe", p->indCredNFe);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:indCredCTe", p->indCredCTe);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:xNome", p->xNome);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:xFant", p->xFant);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:xRegApur", p->xRegApur);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:CNAE", p->CNAE);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:dIniAtiv", p->dIniAtiv);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:dUltSit", p->dUltSit);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:dBaixa", p->dBaixa);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:IEUnica", p->IEUnica);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:IEAtual", p->IEAtual);
				// The address fields are one level deeper, under ender inside each infCad.
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:ender/NFe:xLgr", p->xLgr);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:ender/NFe:nro", p->nro);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:ender/NFe:xCpl", p->xCpl);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:ender/NFe:xBairro", p->xBairro);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:ender/NFe:cMun", p->cMun);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:ender/NFe:xMun", p->xMun);
				LerTexto(xmlDoc, infCad, "NFe", "./NFe:ender/NFe:CEP", p->CEP);
			}
		}
		catch (Exception ex)
		{
			TrataExcecaoBasica2(ex, c, &pReg->m_pOpRetBase);
		}
		return n;
	}

	/// <summary>retConsNFeDest / retDownloadNFe: the head that they share with retDistDFeInt.</summary>
	internal static void LerRetornoDFe(CConexaoWebServiceNFeBase* c, XmlDocument xmlDoc, XmlElement xmlElement, tagREG_NFEDISTDFEINTERESSE_RET_NFSNFEPS* pReg)
	{
		// Reads only the head of the reply into the distribution struct; nothing below the head is
		// read here.
		try
		{
			ValidarTipoRetorno(c, xmlElement);
			string s;
			// Uses the same dot stripping as the other readers; for example, "1.01" is stored as
			// 101.
			if ((s = LerValor(xmlDoc, xmlElement, "NFe", "./@versao")) != null) pReg->vs_versao = Convert.ToUInt16(s.Replace(".", ""));
			if ((s = LerValor(xmlDoc, xmlElement, "NFe", "./NFe:tpAmb")) != null) pReg->em_tpAmbiente = (sbyte)Convert.ToInt32(s);
			if ((s = LerValor(xmlDoc, xmlElement, "NFe", "./NFe:cStat")) != null) pReg->ul_codigoReposta = Convert.ToInt32(s);
			LerTexto(xmlDoc, xmlElement, "NFe", "./NFe:verAplic", pReg->st_versaoAplicativo);
			LerTexto(xmlDoc, xmlElement, "NFe", "./NFe:xMotivo", pReg->msg_mensagemResposta);
		}
		catch (Exception ex)
		{
			TrataExcecaoBasica2(ex, c, &pReg->m_pOpRetBase);
		}
	}
}

/*
 * Reads fiscal web-service response XML in the NF-e and CT-e namespaces into unmanaged return
 * records, and gives bounds-checked access, counts and archive serialization for arrays of
 * web-service master records. Each reader looks up one node per field with SelecionarNo. It
 * converts numeric text with Convert and passes text to CopiarTexto with 300 as the last argument,
 * then writes the result through the record pointer the caller supplied. A field whose node is
 * missing keeps whatever the record already held. Four readers catch every exception and pass it,
 * with the record cast to the base return type, to TrataExcecaoBasica2. LerRetEventoCTe and
 * LerProcEventoCTe let exceptions reach their caller, and LerProcEventoCTe hands its child
 * elements to LerEventoCTe and LerRetEventoCTe. The array helpers treat pArray as the element
 * count and pData as the base pointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;

#pragma warning disable 626
#pragma warning disable 1591
#pragma warning disable 169

internal unsafe partial class Module1
{
    /// <summary>
    /// Fills the inutilization return record from a retInutNFe response. Fields are read strictly
    /// in the order below, so a conversion failure on one field leaves every later field unwritten,
    /// while earlier fields keep the values already stored.
    /// </summary>
    internal static unsafe void LerRetInutNFe(CConexaoWebServiceNFeBase* c, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlElement, tagREG_NFEINUTILIZACAO_RET_NFSNFEPS* pReg_nfe_ret)
    {
        try
        {
            System.Xml.XmlNode node;
            // A null result or schNone makes the method throw the exception below. The catch at
            // the end then routes it to TrataExcecaoBasica2, so an unrecognised document reaches
            // the same handler as a malformed field.
            CNFE_TipoXML tipoXML = Get_TipoXML(*c, xmlElement);

            if (tipoXML != null && tipoXML.m_iTipo != Evento.EventoNFe.TpSchema.schNone)
            {
                // Only a version string starting with "2." takes this branch. Any other version,
                // for example "3.10" or "4.00", takes the else branch, which queries the same
                // paths and fills the same fields in the same order.
                if (tipoXML.m_Versao.StartsWith("2."))
                {
                    // The path starts with /descendant::, which XPath evaluates from the document
                    // root. The retInutNFe element is therefore found wherever it sits in the
                    // document, not only beneath xmlElement.
                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/@versao");

                    if (node != null)
                    {
                        // The dot is removed before conversion, so "2.00" becomes "200" and is
                        // stored as 200. Non-numeric text raises FormatException and a result
                        // above 65535 raises OverflowException, and both are caught below.
                        pReg_nfe_ret->vs_versao_layout = Convert.ToUInt16(node.InnerText.Replace(".", ""));
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/@Id");

                    if (node != null)
                    {
                        // The Id attribute of infInut is stored in msg_detEvento. Every text field
                        // in this method is copied with 300 as the CopiarTexto limit argument.
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_detEvento, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:tpAmb");

                    if (node != null)
                    {
                        // The text is parsed as Int32 and then narrowed to sbyte. "1" gives 1, but
                        // a value outside -128 to 127 wraps unless overflow checking is enabled,
                        // for example 200 becomes -56.
                        pReg_nfe_ret->em_tpAmbiente = (sbyte)Convert.ToInt32(node.InnerText);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:verAplic");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->st_versaoAplicativo, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:cStat");

                    if (node != null)
                    {
                        // No empty-text guard applies here, unlike the CT-e readers below. An
                        // empty cStat element makes Convert.ToInt32 throw FormatException, which
                        // leaves xMotivo and every later field unread.
                        pReg_nfe_ret->ul_codigoReposta = Convert.ToInt32(node.InnerText);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:xMotivo");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_mensagemResposta, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:cUF");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_codigoUF, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:ano");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_AnoInutilizacao, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:CNPJ");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_cnpjDestinatario, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:mod");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_modelo, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:serie");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_serieNFe, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:nNFIni");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_numeroNFIni, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:nNFFin");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_numeroNFFin, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:dhRecbto");

                    if (node != null)
                    {
                        // The receipt timestamp is copied as raw text and not parsed, so any date
                        // format the service sends is kept as it came.
                        CopiarTexto(node.InnerText, pReg_nfe_ret->dt_respostaData, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:nProt");

                    if (node != null)
                    {
                        // nProt is parsed as UInt64 and reinterpreted as long. Text with a leading
                        // minus sign throws OverflowException, and a value above long.MaxValue is
                        // stored as a negative number.
                        pReg_nfe_ret->ll_numeroRecibo = (long)Convert.ToUInt64(node.InnerText);
                    }
                }
                else
                {
                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/@versao");

                    if (node != null)
                    {
                        pReg_nfe_ret->vs_versao_layout = Convert.ToUInt16(node.InnerText.Replace(".", ""));
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/@Id");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_detEvento, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:tpAmb");

                    if (node != null)
                    {
                        pReg_nfe_ret->em_tpAmbiente = (sbyte)Convert.ToInt32(node.InnerText);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:verAplic");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->st_versaoAplicativo, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:cStat");

                    if (node != null)
                    {
                        pReg_nfe_ret->ul_codigoReposta = Convert.ToInt32(node.InnerText);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:xMotivo");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_mensagemResposta, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:cUF");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_codigoUF, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:ano");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_AnoInutilizacao, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:CNPJ");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_cnpjDestinatario, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:mod");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_modelo, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:serie");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_serieNFe, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:nNFIni");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_numeroNFIni, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:nNFFin");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->msg_numeroNFFin, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:dhRecbto");

                    if (node != null)
                    {
                        CopiarTexto(node.InnerText, pReg_nfe_ret->dt_respostaData, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retInutNFe/NFe:infInut/NFe:nProt");

                    if (node != null)
                    {
                        pReg_nfe_ret->ll_numeroRecibo = (long)Convert.ToUInt64(node.InnerText);
                    }
                }

            }
            else
            {
                // Thrown inside the try, so this message reaches TrataExcecaoBasica2 rather than
                // the caller.
                throw new Exception("não foi possível identificar o Schema e a versão");
            }
        }
        catch (Exception e)
        {
            // The record pointer is cast to the base return type, so one handler serves every
            // reader in this file that catches.
            TrataExcecaoBasica2(e, c, (tagREG_BASE_RET_NFSNFEPS*)pReg_nfe_ret);
        }
    }
    /// <summary>
    /// Fills the DPEC reception return record from a retDPEC response. This reader has no version
    /// branch: any recognised schema reads the same infDPECReg paths.
    /// </summary>
    internal static unsafe void LerRetDPEC(CConexaoWebServiceNFeBase* c, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlElement, tagREG_NFEDPEC_RECEPCAO_RET_NFSNFEPS* pReg_DPEC_ret)
    {
        try
        {
            System.Xml.XmlNode node;
            CNFE_TipoXML tipoXML = Get_TipoXML(*c, xmlElement);

            if (tipoXML != null && tipoXML.m_iTipo != Evento.EventoNFe.TpSchema.schNone)
            {
                node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retDPEC/@versao");

                if (node != null)
                {
                    pReg_DPEC_ret->vs_versao_layout = Convert.ToUInt16(node.InnerText.Replace(".", ""));
                }
                // The Id of infDPECReg goes into msg_detEvento, the same field the inutilization
                // reader uses for its Id.
                node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retDPEC/NFe:infDPECReg/@Id");

                if (node != null)
                {
                    CopiarTexto(node.InnerText, pReg_DPEC_ret->msg_detEvento, 300);
                }
                node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retDPEC/NFe:infDPECReg/NFe:tpAmb");

                if (node != null)
                {
                    pReg_DPEC_ret->em_tpAmbiente = (sbyte)Convert.ToInt32(node.InnerText);
                }
                node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retDPEC/NFe:infDPECReg/NFe:verAplic");

                if (node != null)
                {
                    CopiarTexto(node.InnerText, pReg_DPEC_ret->st_versaoAplicativo, 300);
                }
                node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retDPEC/NFe:infDPECReg/NFe:cStat");

                if (node != null)
                {
                    pReg_DPEC_ret->ul_codigoReposta = Convert.ToInt32(node.InnerText);
                }
                node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retDPEC/NFe:infDPECReg/NFe:xMotivo");

                if (node != null)
                {
                    CopiarTexto(node.InnerText, pReg_DPEC_ret->msg_mensagemResposta, 300);
                }
                // dhRegDPEC is stored in the generic response-date field dt_respostaData.
                node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retDPEC/NFe:infDPECReg/NFe:dhRegDPEC");

                if (node != null)
                {
                    CopiarTexto(node.InnerText, pReg_DPEC_ret->dt_respostaData, 300);
                }
                // The DPEC registration number is stored in ll_numeroRecibo with the same
                // UInt64-to-long conversion as nProt above. A failure here skips the access key
                // that follows.
                node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retDPEC/NFe:infDPECReg/NFe:nRegDPEC");

                if (node != null)
                {
                    pReg_DPEC_ret->ll_numeroRecibo = (long)Convert.ToUInt64(node.InnerText);
                }
                // The access key is read last, so it is lost whenever any earlier numeric
                // conversion throws.
                node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/descendant::NFe:retDPEC/NFe:infDPECReg/NFe:chNFe");

                if (node != null)
                {
                    CopiarTexto(node.InnerText, pReg_DPEC_ret->msg_chaveNFe, 300);
                }
            }
            else
            {
                throw new Exception("não foi possível identificar o Schema e a versão");
            }
        }
        catch (Exception e)
        {
            TrataExcecaoBasica2(e, c, (tagREG_BASE_RET_NFSNFEPS*)pReg_DPEC_ret);
        }
    }
    /// <summary>
    /// Fills the CT-e service-status return record. Only versions starting with "1." or "2." are
    /// read. A recognised schema with any other version passes the check, fills no field and throws
    /// nothing.
    /// </summary>
    internal static unsafe void LerRetConsStatServCTe(CConexaoWebServiceNFeBase* c, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlElement, tagREG_CTESTATUSSERVICOCT_RET_NFSNFEPS* pReg_cte_ret)
    {
        try
        {
            System.Xml.XmlNode node;
            CNFE_TipoXML tipoXML = Get_TipoXML(*c, xmlElement);

            if (tipoXML != null && tipoXML.m_iTipo != Evento.EventoNFe.TpSchema.schNone)
            {
                if (tipoXML.m_Versao.StartsWith("1.") || tipoXML.m_Versao.StartsWith("2."))
                {
                    node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "/descendant::CTe:retConsStatServCte/@versao");

                    // An element that exists but has empty text is skipped instead of being handed
                    // to Convert. Whitespace-only text still passes this guard and then fails
                    // conversion with FormatException.
                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        // This writes vs_versao, whereas the NF-e records above use
                        // vs_versao_layout. The dot-removal rule is the same, so "2.00" gives 200.
                        pReg_cte_ret->vs_versao = Convert.ToUInt16(node.InnerText.Replace(".", ""));
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "/descendant::CTe:retConsStatServCte/CTe:tpAmb");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        pReg_cte_ret->em_tpAmbiente = (sbyte)Convert.ToInt32(node.InnerText);
                    }
                    node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "/descendant::CTe:retConsStatServCte/CTe:verAplic");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        CopiarTexto(node.InnerText, pReg_cte_ret->st_versaoAplicativo, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "/descendant::CTe:retConsStatServCte/CTe:cStat");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        pReg_cte_ret->ul_codigoReposta = Convert.ToInt32(node.InnerText);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "/descendant::CTe:retConsStatServCte/CTe:xMotivo");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        CopiarTexto(node.InnerText, pReg_cte_ret->msg_mensagemResposta, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "/descendant::CTe:retConsStatServCte/CTe:cUF");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        CopiarTexto(node.InnerText, pReg_cte_ret->msg_codigoUF, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "/descendant::CTe:retConsStatServCte/CTe:dhRecbto");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        CopiarTexto(node.InnerText, pReg_cte_ret->dt_respostaData, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "/descendant::CTe:retConsStatServCte/CTe:tMed");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        // tMed is stored as a full Int32 with no narrowing, so any value that
                        // Int32 can hold is kept.
                        pReg_cte_ret->ul_tempoMedio = Convert.ToInt32(node.InnerText);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "/descendant::CTe:retConsStatServCte/CTe:dhRetorno");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        // dhRetorno is copied as text into its own field, separate from the
                        // dhRecbto field read above.
                        CopiarTexto(node.InnerText, pReg_cte_ret->dt_dataRetorno, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "/descendant::CTe:retConsStatServCte/CTe:xObs");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        CopiarTexto(node.InnerText, pReg_cte_ret->msg_observacao, 300);
                    }
                }
            }
            else
            {
                throw new Exception("não foi possível identificar o Schema e a versão");
            }
        }
        catch (Exception e)
        {
            TrataExcecaoBasica2(e, c, (tagREG_BASE_RET_NFSNFEPS*)pReg_cte_ret);
        }
    }
    /// <summary>
    /// Fills a CT-e event return record. It runs no schema check and has no try block, so every
    /// conversion exception propagates to the caller. All paths start with "./", so they are meant
    /// to resolve against xmlElement as the retEventoCTe element itself.
    /// </summary>
    internal static unsafe void LerRetEventoCTe(CConexaoWebServiceNFeBase* c, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlElement, tagREG_EVENTOCT_RETEVENTO_NFSNFEPS* pRegretEvento)
    {
        System.Xml.XmlNode node;

        node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./@versao");

        if (node != null && !string.IsNullOrEmpty(node.InnerText))
        {
            pRegretEvento->vs_versao = Convert.ToUInt16(node.InnerText.Replace(".", ""));
        }
        node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./CTe:infEvento/@Id");

        if (node != null && !string.IsNullOrEmpty(node.InnerText))
        {
            // Each text field here is passed as the address of its first element rather than as
            // the field itself. Only fields with text are copied, because of the empty-text guard.
            CopiarTexto(node.InnerText, &pRegretEvento->msg_detEvento[0], 300);
        }
        node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./CTe:infEvento/CTe:tpAmb");

        if (node != null && !string.IsNullOrEmpty(node.InnerText))
        {
            pRegretEvento->em_tpAmbiente = (sbyte)Convert.ToInt32(node.InnerText);
        }
        node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./CTe:infEvento/CTe:verAplic");

        if (node != null && !string.IsNullOrEmpty(node.InnerText))
        {
            CopiarTexto(node.InnerText, &pRegretEvento->em_verAplic[0], 300);
        }
        node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./CTe:infEvento/CTe:cOrgao");

        if (node != null && !string.IsNullOrEmpty(node.InnerText))
        {
            // cOrgao is parsed as UInt16 and reinterpreted as short. "91" stays 91, but 40000
            // becomes -25536 because 40000 - 65536 = -25536.
            pRegretEvento->em_cOrgao = (short)Convert.ToUInt16(node.InnerText);
        }
        node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./CTe:infEvento/CTe:cStat");

        if (node != null && !string.IsNullOrEmpty(node.InnerText))
        {
            // cStat is parsed as UInt32 and cast to int. "135" gives 135, a negative text throws
            // OverflowException, and a value above int.MaxValue turns negative.
            pRegretEvento->ul_cStat = (int)Convert.ToUInt32(node.InnerText);
        }
        node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./CTe:infEvento/CTe:xMotivo");

        if (node != null && !string.IsNullOrEmpty(node.InnerText))
        {
            CopiarTexto(node.InnerText, &pRegretEvento->em_MotivocStat[0], 300);
        }
        node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./CTe:infEvento/CTe:chCTe");

        if (node != null && !string.IsNullOrEmpty(node.InnerText))
        {
            CopiarTexto(node.InnerText, &pRegretEvento->em_ChaveCTe[0], 300);
        }
        node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./CTe:infEvento/CTe:tpEvento");

        if (node != null && !string.IsNullOrEmpty(node.InnerText))
        {
            pRegretEvento->ul_tpEvento = (int)Convert.ToUInt32(node.InnerText);
        }
        node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./CTe:infEvento/CTe:nSeqEvento");

        if (node != null && !string.IsNullOrEmpty(node.InnerText))
        {
            // nSeqEvento must fit in a byte, from 0 to 255. "256" throws OverflowException, which
            // is not caught anywhere in this method or in LerProcEventoCTe.
            pRegretEvento->em_nSeqEvento = Convert.ToByte(node.InnerText);
        }
        node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./CTe:infEvento/CTe:dhRegEvento");

        if (node != null && !string.IsNullOrEmpty(node.InnerText))
        {
            CopiarTexto(node.InnerText, &pRegretEvento->dt_dataRegistroEvento[0], 300);
        }
        node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./CTe:infEvento/CTe:nProt");

        if (node != null && !string.IsNullOrEmpty(node.InnerText))
        {
            // The event protocol number uses the same UInt64-to-long reinterpretation as the other
            // protocol fields.
            pRegretEvento->ll_numeroRegistroEvento = (long)Convert.ToUInt64(node.InnerText);
        }
    }
    /// <summary>
    /// Fills a CT-e processed-event record: it reads the version attribute and then delegates both
    /// child elements. There is no try block, so both the schema-check exception and any child
    /// reader's exception reach the caller.
    /// </summary>
    internal static unsafe void LerProcEventoCTe(CConexaoWebServiceNFeBase* c, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlElement, tagREG_EVENTOCT_PROCEVENTOCTE_NFSNFEPS* pRegprocEventoCTe)
    {
        System.Xml.XmlNode node;
        CNFE_TipoXML tipoXML = Get_TipoXML(*c, xmlElement);

        if (tipoXML != null && tipoXML.m_iTipo != Evento.EventoNFe.TpSchema.schNone)
        {
            node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./@versao");

            if (node != null && !string.IsNullOrEmpty(node.InnerText))
            {
                pRegprocEventoCTe->vs_versao = Convert.ToUInt16(node.InnerText.Replace(".", ""));
            }
            // "./CTe:eventoCTe" is relative, so only a direct child of xmlElement is matched. If
            // the child is absent, the nested eventoCTe record stays as it was.
            node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./CTe:eventoCTe");

            if (node != null)
            {
                // The node is cast to XmlElement because the child readers take an element. The
                // nested record is passed by address, so LerEventoCTe writes straight into the
                // parent record.
                LerEventoCTe(c, xmlDoc, (System.Xml.XmlElement)node, &pRegprocEventoCTe->eventoCTe);
            }
            node = SelecionarNo(xmlDoc, xmlElement, "CTe", "http://www.portalfiscal.inf.br/cte", "./CTe:retEventoCTe");

            if (node != null)
            {
                // This passes the child element, which is the form the relative paths in LerRetEventoCTe
                // require.
                LerRetEventoCTe(c, xmlDoc, (System.Xml.XmlElement)node, &pRegprocEventoCTe->rregretEvento);
            }
        }
        else
        {
            // Unlike the readers with catch blocks, this exception goes straight to the caller of
            // LerProcEventoCTe.
            throw new Exception("não foi possível identificar o Schema e a versão");
        }
    }
    /// <summary>
    /// Fills the distribution-of-interest return record. Only versions starting with "1." are read,
    /// and any other recognised version leaves the record untouched.
    /// </summary>
    internal static unsafe void LerRetDistDFeInt(CConexaoWebServiceNFeBase* c, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlElement, tagREG_NFEDISTDFEINTERESSE_RET_NFSNFEPS* pRegretDistribuicao)
    {
        try
        {
            System.Xml.XmlNode node;
            CNFE_TipoXML tipoXML = Get_TipoXML(*c, xmlElement);

            if (tipoXML != null && tipoXML.m_iTipo != Evento.EventoNFe.TpSchema.schNone)
            {
                if (tipoXML.m_Versao.StartsWith("1."))
                {
                    // The path "/NFe:retDistDFeInt" is a single absolute step, so it matches only
                    // when retDistDFeInt is the document element. If the response is wrapped in
                    // another element, no node is found and these fields keep their prior values.
                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/NFe:retDistDFeInt/@versao");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        pRegretDistribuicao->vs_versao = Convert.ToUInt16(node.InnerText.Replace(".", ""));
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/NFe:retDistDFeInt/NFe:tpAmb");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        pRegretDistribuicao->em_tpAmbiente = (sbyte)Convert.ToInt32(node.InnerText);
                    }
                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/NFe:retDistDFeInt/NFe:verAplic");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        CopiarTexto(node.InnerText, pRegretDistribuicao->st_versaoAplicativo, 300);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/NFe:retDistDFeInt/NFe:cStat");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        pRegretDistribuicao->ul_codigoReposta = Convert.ToInt32(node.InnerText);
                    }

                    node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "/NFe:retDistDFeInt/NFe:xMotivo");

                    if (node != null && !string.IsNullOrEmpty(node.InnerText))
                    {
                        CopiarTexto(node.InnerText, pRegretDistribuicao->msg_mensagemResposta, 300);
                    }
                }
            }
            else
            {
                throw new Exception("não foi possível identificar o Schema e a versão");
            }
        }
        catch (Exception e)
        {
            TrataExcecaoBasica2(e, c, (tagREG_BASE_RET_NFSNFEPS*)pRegretDistribuicao);
        }
    }
    /// <summary>
    /// Returns a pointer to one string in the array, treating pArray as the count and pData as the
    /// base. For a count of 3, index 2 yields pData + 2, the third element, while index 3 or -1
    /// fails the check.
    /// </summary>
    internal static unsafe ATL.CString* ObterElemento(CArrayCString* c, int nIndex)
    {
        if (nIndex >= 0 && nIndex < c->pArray)
        {
            return c->pData + nIndex;
        }
        // Out-of-range indexes are handed to AfxThrowInvalidArgException.
        AfxThrowInvalidArgException();
        // This line is reached only if AfxThrowInvalidArgException returns, and callers then
        // receive null.
        return null;
    }
    /// <summary>
    /// Returns pArray, the same count the bounds checks in ObterElemento compare against.
    /// </summary>
    internal static unsafe int ObterTamanho(CArrayMestreWebService* c)
    {
        return (*c).pArray;
    }
    /// <summary>
    /// Pointer arithmetic on pData scales by the record size, so pData + nIndex addresses record
    /// nIndex directly.
    /// </summary>
    internal static unsafe tagREG_MESTRE_WEBSERVICE_NFSNFEPS* ObterElemento(CArrayMestreWebService* c, int nIndex)
    {
        if (nIndex >= 0 && nIndex < c->pArray)
        {
            return c->pData + nIndex;
        }
        AfxThrowInvalidArgException();
        return null;
    }
    /// <summary>
    /// Writes or reads the array through the archive. The count always comes before the elements,
    /// so on reading the array can be resized before the element data is processed.
    /// </summary>
    internal static unsafe void Serializar(CArrayMestreWebService* c, CArchive* e)
    {
        // Bit 0 of m_nMode clear selects the writing path and set selects the reading path. Other
        // bits in m_nMode do not affect this choice.
        if ((e->m_nMode & 1) == 0)
        {
            // On writing, the current count is written as an unsigned value ahead of the elements.
            EscreverContagem(e, (uint)(*c).pArray);
        }
        else
        {
            // On reading, the stored count is cast back to int and passed to DefinirTamanho with
            // -1 as its third argument.
            DefinirTamanho(c, (int)LerContagem(e), -1);
        }
        // This runs in both modes after the count step. Because it reads c->pData and c->pArray
        // only after that step, on reading it uses whatever base and count DefinirTamanho left.
        SerializarElementos(e, c->pData, c->pArray);
    }
    /// <summary>
    /// Returns the element count. ObterQuantidade returns the same value.
    /// </summary>
    internal static unsafe int ObterTamanho(CArrayMestreWebService2* c)
    {
        return (*c).pArray;
    }
    internal static unsafe int ObterQuantidade(CArrayMestreWebService2* c)
    {
        return (*c).pArray;
    }
    /// <summary>
    /// Returns the raw base pointer without any bounds check. Callers must keep indexes between 0
    /// and ObterQuantidade minus 1 themselves.
    /// </summary>
    internal static unsafe tagREG_MESTRE_WEBSERVICE_NFSNFEPS* ObterDados(CArrayMestreWebService2* c)
    {
        return (*c).pData;
    }
    /// <summary>
    /// Checks bounds the same way as ObterElemento, accepting only 0 to count minus 1 and throwing otherwise.
    /// </summary>
    internal static unsafe tagREG_MESTRE_WEBSERVICE_NFSNFEPS* ObterElemento(CArrayMestreWebService2* c, int nIndex)
    {
        if (nIndex >= 0 && nIndex < c->pArray)
        {
            return c->pData + nIndex;
        }
        AfxThrowInvalidArgException();
        return null;
    }
}

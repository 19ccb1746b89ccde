/*
 * Reads a retEnviNFe response into the record that pReg_nfe_ret points to, copying each element or
 * attribute it finds into a fixed field of that record. The schema version from Get_TipoXML picks
 * one of three branches. The 3.x branch also reads the first protNFe, while the 2.x branch and the
 * fallback branch read the same nine values into the same fields. Each value is looked up through
 * SelecionarNo and written only when found, so absent nodes leave the field's earlier contents in
 * place. Any exception, from the version check or from a number conversion, goes to
 * TrataExcecaoBasica2 with the record cast to its base type instead of reaching the caller.
 */
using System;
using System.Xml;

internal unsafe partial class Module1
{
    /// <summary>
    /// c and pReg_nfe_ret are raw pointers owned by the caller, and pReg_nfe_ret must point to a
    /// live record because every write and the catch handler dereference it. Fields are not cleared
    /// first, so a reused record keeps old values for any node this response lacks.
    /// </summary>
    internal static unsafe void LerRetEnviNFe(CConexaoWebServiceNFeBase* c, XmlDocument xmlDoc, XmlElement xmlElement, tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS* pReg_nfe_ret)
    {
        try
        {
            // One variable serves every lookup, and each result is tested for null right after its
            // own SelecionarNo call, so a node from an earlier lookup is never read by mistake.
            XmlNode xmlNode;
            // Get_TipoXML receives the value *c rather than the pointer, together with the
            // element. Its result decides both whether parsing goes on and which branch runs.
            CNFE_TipoXML cNFe_TipoXML = Get_TipoXML(*c, xmlElement);
            // A null result and an m_iTipo of zero are treated alike. The throw is caught by this
            // method's own catch, so the caller learns of it only through what TrataExcecaoBasica2
            // writes into the record.
            if (cNFe_TipoXML == null || cNFe_TipoXML.m_iTipo == 0)
            {
                throw new Exception("não foi possível identificar o Schema e a versão");
            }
            // Only the leading characters of m_Versao are compared: 3.10 takes this branch, 2.00
            // the next one, and 4.00 or any other text falls to the last. A null m_Versao throws
            // here and ends in the catch.
            if (cNFe_TipoXML.m_Versao.StartsWith("3."))
            {
                string v1 = "http://www.portalfiscal.inf.br/nfe";
                // Each path starts with /descendant::, which XPath evaluates from the document
                // root, so a retEnviNFe at any depth matches. The NFe prefix in the path is the
                // one passed along with the namespace argument.
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v1, "/descendant::NFe:retEnviNFe/@versao");
                if (xmlNode != null)
                {
                    // Removing the dot turns the version into digits before conversion, so 3.10
                    // becomes 310 and 2.00 becomes 200. A value that is not numeric or exceeds
                    // 65535 throws, and every field after this one stays unwritten.
                    pReg_nfe_ret->VersaoXML = Convert.ToUInt16(xmlNode.InnerText.Replace(".", ""));
                }
                string v2 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v2, "/descendant::NFe:retEnviNFe/NFe:tpAmb");
                if (xmlNode != null)
                {
                    // tpAmb is converted to int and then narrowed to sbyte, so the text 1 is
                    // stored as 1. Non-numeric text throws and ends parsing in the catch.
                    pReg_nfe_ret->dfe_id.cSigla1 = (sbyte)Convert.ToInt32(xmlNode.InnerText);
                }
                string v3 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v3, "/descendant::NFe:retEnviNFe/NFe:verAplic");
                if (xmlNode != null)
                {
                    // Every text field in this method passes 300u to CopiarTexto along with the
                    // destination address.
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->cOrgao, 300u);
                }
                string v4 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v4, "/descendant::NFe:retEnviNFe/NFe:cStat");
                if (xmlNode != null)
                {
                    // The batch-level cStat is stored here. The protocol's own cStat is read later
                    // into itgna_ced_orgao_erro, so both codes are kept side by side.
                    pReg_nfe_ret->Versionamento.req_ced_orgao_erro = Convert.ToInt32(xmlNode.InnerText);
                }
                string v5 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v5, "/descendant::NFe:retEnviNFe/NFe:xMotivo");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->xDescErro, 300u);
                }
                string v6 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v6, "/descendant::NFe:retEnviNFe/NFe:cUF");
                if (xmlNode != null)
                {
                    // cUF is copied as text rather than converted, so leading zeros are kept and
                    // non-numeric content does not throw.
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->Versionamento.xDescMsgErroRecife, 300u);
                }
                string v7 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v7, "/descendant::NFe:retEnviNFe/NFe:dhRecbto");
                if (xmlNode != null)
                {
                    // In this branch dhRecbto is read directly under retEnviNFe, while the other
                    // two branches read it from infRec. Both land in xNomeTAGDescRespostaErro.
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->Versionamento.xNomeTAGDescRespostaErro, 300u);
                }
                string v8 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v8, "/descendant::NFe:retEnviNFe/NFe:infRec/NFe:nRec");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->Versionamento.xNomeTAGDescRespostaErroRecife, 300u);
                }
                string v9 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v9, "/descendant::NFe:retEnviNFe/NFe:infRec/NFe:tMed");
                if (xmlNode != null)
                {
                    // tMed goes through Convert.ToInt32, so a decimal such as 1.5 throws
                    // FormatException and stops parsing before any protNFe field is read.
                    pReg_nfe_ret->Versionamento.req_tpAmb = Convert.ToInt32(xmlNode.InnerText);
                }
                string v10 = "http://www.portalfiscal.inf.br/nfe";
                // When a protNFe is present, this overwrites the VersaoXML read from retEnviNFe,
                // so the record ends with the protocol's version: 4.00 becomes 400.
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v10, "/descendant::NFe:retEnviNFe/NFe:protNFe[1]/@versao");
                if (xmlNode != null)
                {
                    pReg_nfe_ret->VersaoXML = Convert.ToUInt16(xmlNode.InnerText.Replace(".", ""));
                }
                string v11 = "http://www.portalfiscal.inf.br/nfe";
                // The [1] predicate limits every protNFe lookup to the first protocol in document
                // order. Any later protNFe elements in the same response are not read.
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v11, "/descendant::NFe:retEnviNFe/NFe:protNFe[1]/NFe:infProt/@Id");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->dfe_id.cSubsistema1, 300u);
                }
                string v12 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v12, "/descendant::NFe:retEnviNFe/NFe:protNFe[1]/NFe:infProt/NFe:tpAmb");
                if (xmlNode != null)
                {
                    pReg_nfe_ret->dfe_id.avisc = (sbyte)Convert.ToInt32(xmlNode.InnerText);
                }
                string v13 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v13, "/descendant::NFe:retEnviNFe/NFe:protNFe[1]/NFe:infProt/NFe:verAplic");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->dfe_id.cSubsistema2, 300u);
                }
                string v14 = "http://www.portalfiscal.inf.br/nfe";
                // chNFe is kept as text, so a long digit string is copied whole with no numeric
                // range limit.
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v14, "/descendant::NFe:retEnviNFe/NFe:protNFe[1]/NFe:infProt/NFe:chNFe");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->dfe_id.cTMPerio, 300u);
                }
                string v15 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v15, "/descendant::NFe:retEnviNFe/NFe:protNFe[1]/NFe:infProt/NFe:dhRecbto");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->dfe_id.cTMPerio2, 300u);
                }
                string v16 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v16, "/descendant::NFe:retEnviNFe/NFe:protNFe[1]/NFe:infProt/NFe:nProt");
                if (xmlNode != null)
                {
                    // nProt is parsed as an unsigned 64-bit number and then cast to long, so a
                    // 15-digit protocol number fits either way. A minus sign or any non-digit text
                    // throws before the cast.
                    pReg_nfe_ret->Versionamento.req_centro_custo = (long)Convert.ToUInt64(xmlNode.InnerText);
                }
                string v17 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v17, "/descendant::NFe:retEnviNFe/NFe:protNFe[1]/NFe:infProt/NFe:digVal");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->dfe_id.cDigito1, 300u);
                }
                string v18 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v18, "/descendant::NFe:retEnviNFe/NFe:protNFe[1]/NFe:infProt/NFe:cStat");
                if (xmlNode != null)
                {
                    // This is the protocol's status, kept apart from the batch status stored in
                    // req_ced_orgao_erro.
                    pReg_nfe_ret->Versionamento.itgna_ced_orgao_erro = Convert.ToInt32(xmlNode.InnerText);
                }
                string v19 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v19, "/descendant::NFe:retEnviNFe/NFe:protNFe[1]/NFe:infProt/NFe:xMotivo");
                if (xmlNode != null)
                {
                    // This is the last lookup in the 3.x branch. Reaching it means every
                    // conversion above succeeded, though any field whose node was absent is still
                    // unwritten.
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->dfe_id.cDigito2, 300u);
                }
            }
            else if (cNFe_TipoXML.m_Versao.StartsWith("2."))
            {
                // The 2.x branch reads no protNFe data, so VersaoXML keeps the retEnviNFe version
                // and the protocol fields of the record are left as they were.
                string v20 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v20, "/descendant::NFe:retEnviNFe/@versao");
                if (xmlNode != null)
                {
                    pReg_nfe_ret->VersaoXML = Convert.ToUInt16(xmlNode.InnerText.Replace(".", ""));
                }
                string v21 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v21, "/descendant::NFe:retEnviNFe/NFe:tpAmb");
                if (xmlNode != null)
                {
                    pReg_nfe_ret->dfe_id.cSigla1 = (sbyte)Convert.ToInt32(xmlNode.InnerText);
                }
                string v22 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v22, "/descendant::NFe:retEnviNFe/NFe:verAplic");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->cOrgao, 300u);
                }
                string v23 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v23, "/descendant::NFe:retEnviNFe/NFe:cStat");
                if (xmlNode != null)
                {
                    pReg_nfe_ret->Versionamento.req_ced_orgao_erro = Convert.ToInt32(xmlNode.InnerText);
                }
                string v24 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v24, "/descendant::NFe:retEnviNFe/NFe:xMotivo");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->xDescErro, 300u);
                }
                string v25 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v25, "/descendant::NFe:retEnviNFe/NFe:cUF");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->Versionamento.xDescMsgErroRecife, 300u);
                }
                string v26 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v26, "/descendant::NFe:retEnviNFe/NFe:infRec/NFe:nRec");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->Versionamento.xNomeTAGDescRespostaErroRecife, 300u);
                }
                string v27 = "http://www.portalfiscal.inf.br/nfe";
                // Here dhRecbto comes from infRec rather than directly from retEnviNFe. A response
                // that carries it only directly under retEnviNFe leaves xNomeTAGDescRespostaErro
                // unwritten.
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v27, "/descendant::NFe:retEnviNFe/NFe:infRec/NFe:dhRecbto");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->Versionamento.xNomeTAGDescRespostaErro, 300u);
                }
                string v28 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v28, "/descendant::NFe:retEnviNFe/NFe:infRec/NFe:tMed");
                if (xmlNode != null)
                {
                    pReg_nfe_ret->Versionamento.req_tpAmb = Convert.ToInt32(xmlNode.InnerText);
                }
            }
            else
            {
                // This branch is reached for any version not starting with 3. or 2. Its lookups
                // and destination fields are the same as the 2.x branch, in the same order.
                string v29 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v29, "/descendant::NFe:retEnviNFe/@versao");
                if (xmlNode != null)
                {
                    pReg_nfe_ret->VersaoXML = Convert.ToUInt16(xmlNode.InnerText.Replace(".", ""));
                }
                string v30 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v30, "/descendant::NFe:retEnviNFe/NFe:tpAmb");
                if (xmlNode != null)
                {
                    pReg_nfe_ret->dfe_id.cSigla1 = (sbyte)Convert.ToInt32(xmlNode.InnerText);
                }
                string v31 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v31, "/descendant::NFe:retEnviNFe/NFe:verAplic");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->cOrgao, 300u);
                }
                string v32 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v32, "/descendant::NFe:retEnviNFe/NFe:cStat");
                if (xmlNode != null)
                {
                    pReg_nfe_ret->Versionamento.req_ced_orgao_erro = Convert.ToInt32(xmlNode.InnerText);
                }
                string v33 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v33, "/descendant::NFe:retEnviNFe/NFe:xMotivo");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->xDescErro, 300u);
                }
                string v34 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v34, "/descendant::NFe:retEnviNFe/NFe:cUF");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->Versionamento.xDescMsgErroRecife, 300u);
                }
                string v35 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v35, "/descendant::NFe:retEnviNFe/NFe:infRec/NFe:nRec");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->Versionamento.xNomeTAGDescRespostaErroRecife, 300u);
                }
                string v36 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v36, "/descendant::NFe:retEnviNFe/NFe:infRec/NFe:dhRecbto");
                if (xmlNode != null)
                {
                    CopiarTexto(xmlNode.InnerText, &pReg_nfe_ret->Versionamento.xNomeTAGDescRespostaErro, 300u);
                }
                string v37 = "http://www.portalfiscal.inf.br/nfe";
                xmlNode = SelecionarNo(xmlDoc, xmlElement, "NFe", v37, "/descendant::NFe:retEnviNFe/NFe:infRec/NFe:tMed");
                if (xmlNode != null)
                {
                    // As in the other branches, a non-integer tMed throws here and ends in the
                    // catch after the earlier fields have already been written.
                    pReg_nfe_ret->Versionamento.req_tpAmb = Convert.ToInt32(xmlNode.InnerText);
                }
            }
        }
        catch (Exception ex)
        {
            // The cast passes the record as its base type. Fields written before the exception
            // remain in the record next to whatever the handler stores.
            TrataExcecaoBasica2(ex, c, (tagREG_BASE_RET_NFSNFEPS*)pReg_nfe_ret);
        }
    }
}

/*
 * Signs an XML element with an enveloped XML-DSig signature from an X509 certificate, and reads
 * fiscal web-service response XML into unmanaged records reached through pointers. AssinarElemento
 * finds the single element named by uri, takes its Id attribute as the reference, computes the
 * signature with the certificate's private key, and appends the Signature element next to the
 * signed element. LerProcEventoNFe checks the document kind through Get_TipoXML and reads its
 * version. It then passes the evento node to LerEventoNFe and the retEvento node to
 * LerRetEventoNFe. LerRetConsStatServNFe reads a status-service reply for versions 1.x, 2.x and
 * 3.x and sends any exception to TrataExcecaoBasica2 along with the record's m_pOpRetBase. Every
 * field read in this file is written only when its node exists and has text, so an absent node
 * leaves the record's earlier value in place.
 */
using System;
using System.EnterpriseServices;
using System.Xml;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

 unsafe partial class Module1
{


    

    /// <summary>
    /// Signs the element named uri that lies somewhere below oXmlElement. A Signature left from an
    /// earlier signing is removed first, so an element can be signed again. The new Signature
    /// element is added as a sibling after the signed element, and oXmlDocument is changed in
    /// place.
    /// </summary>
    internal static  unsafe void AssinarElemento(CConexaoWebServiceNFeBase* c,System.Xml.XmlDocument oXmlDocument, System.Xml.XmlElement oXmlElement,  string uri , string Namespace,System.Security.Cryptography.X509Certificates.X509Certificate2 certificado) 	 
	 {
    Reference Ref = new Reference();
    XmlNode Node = null;
    
   
    // GetElementsByTagName matches the qualified name at any depth and ignores namespaces. If no
    // element matches, or more than one does (for example, a batch holding two infNFe elements),
    // the method throws before anything is changed.
    if (oXmlElement.GetElementsByTagName(uri).Count != 1) 	 
	 {
		 throw new System.Exception("nao tem nfe"); 
	 }

	// The indexer returns null when there is no Signature. Only the first match is removed.
	XmlNode Anexo = oXmlElement.GetElementsByTagName("Signature")[0];
	if ((Anexo != null)) {
    	Anexo.ParentNode.RemoveChild(Anexo);
    }
    
    // If there were two Signature elements, one is still present after the removal, so this check
    // throws. With exactly one, signing continues.
    if (oXmlElement.GetElementsByTagName("Signature").Count != 0) 
    {
        	 throw new System.Exception("nfe ja foi assinada");
    }
    
    //Verify if has a private key in certificate
    if (!certificado.HasPrivateKey)
    {
            throw new System.Exception("Certificado Digital deve possuir chave privada.");
    }

    // The manager uses the document's name table and binds the prefix bk to Namespace. The XPath
    // below needs this because an unprefixed name would match only elements that have no
    // namespace.
    XmlNamespaceManager nsmgr = new XmlNamespaceManager(oXmlDocument.NameTable);

	nsmgr.AddNamespace("bk",Namespace);

	// With uri "infNFe" this becomes descendant::bk:infNFe/@Id and selects the Id attribute of
	// the element counted above, inside oXmlElement.
	string xPath = $"descendant::bk:{uri}/@Id";

	// This returns null when the element has no Id attribute or lives in a different namespace
	// from Namespace, and that case throws below.
	Node = oXmlElement.SelectSingleNode(xPath, nsmgr);

	if (Node == null)
    {
        	throw new System.Exception("falta uri");
    }

	string Atr = Node.Value.ToString();

	// A fragment URI such as "#ABC" refers to the element in this document whose Id is ABC.
	// SignedXml resolves it when ComputeSignature runs.
	Ref.Uri = "#" + Atr;
	// Transforms are applied in the order they are added. The enveloped transform removes the
	// Signature element from the referenced content before it is digested, and C14N then
	// canonicalizes the remaining XML.
	Ref.AddTransform(new XmlDsigEnvelopedSignatureTransform());
	Ref.AddTransform(new XmlDsigC14NTransform());

	SignedXml oSignedXml = new SignedXml(oXmlElement);

          //Atribuindo certificado digital a assinatura
    oSignedXml.SigningKey = certificado.PrivateKey;
    // The reference has to be added before ComputeSignature, which computes its digest and then
    // signs SignedInfo with SigningKey.
    oSignedXml.AddReference(Ref);
    //Assinando o documento
    oSignedXml.ComputeSignature();

     //Adicionando informação do certificado na assinatura
    KeyInfo KeyInfo = new KeyInfo();

    // KeyInfo is set after ComputeSignature. It is not covered by SignedInfo, so it does not
    // change the signature value; it carries the certificate so the receiver can verify the
    // signature.
    KeyInfoX509Data KInfoData = new KeyInfoX509Data(certificado);

    KeyInfo.AddClause(KInfoData);
    // GetXml builds the Signature element in a separate document, so ImportNode is needed before
    // it can be appended to the parent of the signed element in oXmlDocument.
    oSignedXml.KeyInfo = KeyInfo;

    //'Carregando atributos no Xml 
    XmlElement SignatureP =  oSignedXml.GetXml();

	//'Incluindo a assinatura na NFe 
    oXmlElement.GetElementsByTagName(uri)[0].ParentNode.AppendChild(oXmlDocument.ImportNode(SignatureP,true));
	}

    /// <summary>
    /// Reads a retEvento element into the record. Every path is taken relative to xmlElement, with
    /// the prefix NFe bound to the portal namespace, and the fields sit under its infEvento child.
    /// There is no try block here, so a text that cannot be converted throws to the caller, and
    /// fields written before that point keep their new values.
    /// </summary>
    internal static  unsafe void LerRetEventoNFe(CConexaoWebServiceNFeBase* c, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlElement, tagREG_EVENTONF_RETEVENTO_NFSNFEPS* pRegretEvento) 	 
	 {
		XmlNode Node;
        const string strNS = "http://www.portalfiscal.inf.br/nfe";

        // Text without a dot, such as "1", gives 1. Text that is not numeric throws
        // FormatException.
        Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS, "./@versao");if  (Node != null && !string.IsNullOrEmpty(Node.InnerText))	 //Converte versão de formato texto para formato uint. Ex.: 1.02 -> 102
	 
            {
            	pRegretEvento->versao = System.Convert.ToUInt16(Node.InnerText.Replace(".", ""));
            }
            const string strNS2 = "http://www.portalfiscal.inf.br/nfe";
            // Id is an attribute of infEvento, not a child element, so the path ends in @Id.
            XmlNode Node2 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS2, "./NFe:infEvento/@Id");
            if (Node2 != null && !string.IsNullOrEmpty(Node2.InnerText)) 	 
	 
            {
            	// Text fields are handed to CopiarTexto with 300 as the third argument for every field in
            	// this file.
            	CopiarTexto(Node2.InnerText,pRegretEvento->Id,300);
            }
            const string strNS3 = "http://www.portalfiscal.inf.br/nfe";
            XmlNode Node3 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS3, "./NFe:infEvento/NFe:tpAmb");
            if (Node3 != null && !string.IsNullOrEmpty(Node3.InnerText)) 	 
	 
            {
            	// The text is parsed as Int32 and then truncated to sbyte. For example, "2" gives
            	// 2.
            	pRegretEvento->tpAmb = (sbyte)System.Convert.ToInt32(Node3.InnerText);
            }

            const string strNS4 = "http://www.portalfiscal.inf.br/nfe";
            XmlNode Node4 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS4, "./NFe:infEvento/NFe:verAplic");
            if (Node4 != null && !string.IsNullOrEmpty(Node4.InnerText)) 	 
	 
            {
            	CopiarTexto(Node4.InnerText,pRegretEvento->verAplic,300);
            }

            const string strNS5 = "http://www.portalfiscal.inf.br/nfe";
            XmlNode Node5 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS5, "./NFe:infEvento/NFe:cOrgao");
            if (Node5 != null && !string.IsNullOrEmpty(Node5.InnerText)) 	 
	 
            {
            	// ToUInt16 rejects negative text. The cast to short is unchecked, so values from
            	// 32768 to 65535 come out negative; for example, 40000 becomes -25536.
            	pRegretEvento->cOrgao = (short)System.Convert.ToUInt16(Node5.InnerText);
            }

            const string strNS6 = "http://www.portalfiscal.inf.br/nfe";
            XmlNode Node6 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS6, "./NFe:infEvento/NFe:cStat");
            if (Node6 != null && !string.IsNullOrEmpty(Node6.InnerText)) 	 
	 
            {
            	// ToUInt32 throws OverflowException on negative text before the cast to int.
            	pRegretEvento->cStat = (int)System.Convert.ToUInt32(Node6.InnerText);
            }

            const string strNS7 = "http://www.portalfiscal.inf.br/nfe";
            XmlNode Node7 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS7, "./NFe:infEvento/NFe:xMotivo");
            if (Node7 != null && !string.IsNullOrEmpty(Node7.InnerText)) 	 
	 
            {
            	CopiarTexto(Node7.InnerText,pRegretEvento->xMotivo,300);
            }

            const string strNS8 = "http://www.portalfiscal.inf.br/nfe";
            XmlNode Node8 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS8, "./NFe:infEvento/NFe:chNFe");
            if (Node8 != null && !string.IsNullOrEmpty(Node8.InnerText)) 	 
	 
            {
            	CopiarTexto(Node8.InnerText,pRegretEvento->chNFe,300);
            }

            const string strNS9 = "http://www.portalfiscal.inf.br/nfe";
            XmlNode Node9 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS9, "./NFe:infEvento/NFe:tpEvento");
            if (Node9 != null && !string.IsNullOrEmpty(Node9.InnerText)) 	 
	 
            {
            	pRegretEvento->tpEvento = (int)System.Convert.ToUInt32(Node9.InnerText);
            }

            const string strNS10 = "http://www.portalfiscal.inf.br/nfe";
            XmlNode Node10 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS10, "./NFe:infEvento/NFe:nSeqEvento");
            if (Node10 != null && !string.IsNullOrEmpty(Node10.InnerText)) 	 
	 
            {
            	// ToByte accepts only 0 to 255; "256" throws OverflowException.
            	pRegretEvento->nSeqEvento = System.Convert.ToByte(Node10.InnerText);
            }

            const string strNS11 = "http://www.portalfiscal.inf.br/nfe";
            XmlNode Node11 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS11, "./NFe:infEvento/NFe:CNPJDest");
            if (Node11 != null && !string.IsNullOrEmpty(Node11.InnerText)) 	 
	 
            {
            	// CNPJDest and CPFDest are read independently, and either can be missing without
            	// affecting the other.
            	CopiarTexto(Node11.InnerText,pRegretEvento->cNPJDest,300);
            }

            const string strNS12 = "http://www.portalfiscal.inf.br/nfe";
            XmlNode Node12 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS12, "./NFe:infEvento/NFe:CPFDest");
            if (Node12 != null && !string.IsNullOrEmpty(Node12.InnerText)) 	 
	 
            {
            	CopiarTexto(Node12.InnerText,pRegretEvento->cPFDest,300);
            }

            const string strNS13 = "http://www.portalfiscal.inf.br/nfe";
            XmlNode Node13 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS13, "./NFe:infEvento/NFe:emailDest");
            if (Node13 != null && !string.IsNullOrEmpty(Node13.InnerText)) 	 
	 
            {
            	CopiarTexto(Node13.InnerText,pRegretEvento->emailDest,300);
            }

            const string strNS14 = "http://www.portalfiscal.inf.br/nfe";
            XmlNode Node14 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS14, "./NFe:infEvento/NFe:dhRegEvento");
            if (Node14 != null && !string.IsNullOrEmpty(Node14.InnerText)) 	 
	 
            {
            	// The date-time is kept as text and is not parsed.
            	CopiarTexto(Node14.InnerText,pRegretEvento->dhRegEvento,300);
            }

            const string strNS15 = "http://www.portalfiscal.inf.br/nfe";
            XmlNode Node15 = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS15, "./NFe:infEvento/NFe:nProt");
            if (Node15 != null && !string.IsNullOrEmpty(Node15.InnerText)) 	 
	 
            {
            	// The text is parsed as UInt64 and then cast to long, so any value up to
            	// 9223372036854775807 keeps its number.
            	pRegretEvento->nProt = (long)System.Convert.ToUInt64(Node15.InnerText);
            }
	}
    /// <summary>
    /// Fills a procEventoNFe record by passing the evento node to LerEventoNFe and the retEvento node to
    /// LerRetEventoNFe. Either sub-record stays as it was when its node is missing. An unrecognised schema or
    /// version throws.
    /// </summary>
    internal static  unsafe void LerProcEventoNFe(CConexaoWebServiceNFeBase* c, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlElement, tagREG_EVENTONF_PROCEVENTONFE_NFSNFEPS* pRegprocEventoNFe) 	 
	 {
		// Get_TipoXML returning null or a type of 0 means the document could not be classified, and that
		// leads to the exception below.
		CNFE_TipoXML oServico = Get_TipoXML(*c, xmlElement);

	if (oServico != null && oServico.m_iTipo != 0)
	{
            // Same conversion as the other version fields: "1.00" becomes 100.
            XmlNode Node = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "./@versao");
            if (Node != null && !string.IsNullOrEmpty(Node.InnerText))
	        {
	        pRegprocEventoNFe->versao = System.Convert.ToUInt16(Node.InnerText.Replace(".", ""));
	        }

	        // The address of the embedded evento field is passed on, so LerEventoNFe writes
	        // directly into this record.
	        XmlNode Node2= SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "./NFe:evento");
            if (Node2 != null)
	        {
                // The cast assumes SelecionarNo returns an element for this path, and an element is what an
                // element-selecting XPath yields.
                LerEventoNFe(c ,xmlDoc,(XmlElement)Node2,&pRegprocEventoNFe->evento);
	        }


	        // retEvento is read independently of evento. If one node is missing, the other is
	        // still filled.
	        XmlNode Node3 = SelecionarNo(xmlDoc, xmlElement, "NFe", "http://www.portalfiscal.inf.br/nfe", "./NFe:retEvento");
            if (Node3 != null)
	        {
                LerRetEventoNFe(c, xmlDoc,(XmlElement)Node3,&pRegprocEventoNFe->retEvento  );
	        }
	}
	else
	{
		throw new System.Exception("não foi possível identificar o Schema e a versão");
	}
	 }
    
    /// <summary>
    /// Reads a status-service reply into pReg_nfe_ret. Every exception in the body, including the
    /// unrecognised-schema exception and conversion failures, is caught and passed to
    /// TrataExcecaoBasica2. Fields written before the failure keep their new values.
    /// </summary>
    internal static  unsafe void LerRetConsStatServNFe(CConexaoWebServiceNFeBase* c, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlElement, tagREG_NFESTATUSSERVICONF_RET_NFSNFEPS* pReg_nfe_ret) 
    {
        try 	 
	 	
	 	{
        XmlNode Node;
		CNFE_TipoXML oServicoRet = Get_TipoXML(*c, xmlElement);
		if (oServicoRet != null && oServicoRet.m_iTipo != 0) 	 
	 
        {
            // The 2.x/3.x branch and the 1.x branch read the same paths. A version matching
            // neither, such as "4.00", reads nothing and returns without error, so the record is
            // left unchanged.
            if (oServicoRet.m_Versao.StartsWith("2.") || oServicoRet.m_Versao.StartsWith("3.")) 	 
	 
            {
                const string strNS = "http://www.portalfiscal.inf.br/nfe";
                // The single Node variable is reused for each lookup, and each result is checked
                // before it is used.
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS, "./@versao");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	pReg_nfe_ret->versao = System.Convert.ToUInt16(Node.InnerText.Replace(".", ""));
                }
                const string strNS2 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS2, "./NFe:tpAmb");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	pReg_nfe_ret->tpAmb = (sbyte)System.Convert.ToInt32(Node.InnerText);
                }
                const string strNS3 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS3, "./NFe:verAplic");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	CopiarTexto(Node.InnerText,pReg_nfe_ret->verAplic,300);
                }

                const string strNS4 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS4, "./NFe:cStat");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	// ToInt32 allows negative status text, unlike the unsigned parsing used for
                	// cStat in LerRetEventoNFe.
                	pReg_nfe_ret->cStat = System.Convert.ToInt32(Node.InnerText);
                }

                const string strNS5 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS5, "./NFe:xMotivo");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	CopiarTexto(Node.InnerText,pReg_nfe_ret->xMotivo,300);
                }

                const string strNS6 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS6, "./NFe:cUF");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	// cUF is stored as text in this record.
                	CopiarTexto(Node.InnerText,pReg_nfe_ret->cUF,300);
                }

                const string strNS7 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS7, "./NFe:dhRecbto");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	CopiarTexto(Node.InnerText,pReg_nfe_ret->dhRecbto,300);
                }
                const string strNS8 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS8, "./NFe:tMed");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	// tMed is parsed as Int32, so text that is not numeric throws and goes to the
                	// catch block.
                	pReg_nfe_ret->tMed = System.Convert.ToInt32(Node.InnerText);
                }
                const string strNS9 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS9, "./NFe:dhRetorno");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	CopiarTexto(Node.InnerText,pReg_nfe_ret->dhRetorno,300);
                }

                const string strNS10 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS10, "./NFe:xObs");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	CopiarTexto(Node.InnerText,pReg_nfe_ret->xObs,300);
                }
            }
            else if (oServicoRet.m_Versao.StartsWith("1.")) 	 
	 
            {
                // Same field list as the 2.x/3.x branch, applied to replies whose version starts
                // with "1.".
                const string strNS = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS, "./@versao");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	pReg_nfe_ret->versao = System.Convert.ToUInt16(Node.InnerText.Replace(".", ""));
                }
                const string strNS2 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS2, "./NFe:tpAmb");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	pReg_nfe_ret->tpAmb = (sbyte)System.Convert.ToInt32(Node.InnerText);
                }
                const string strNS3 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS3, "./NFe:verAplic");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	CopiarTexto(Node.InnerText,pReg_nfe_ret->verAplic,300);
                }

                const string strNS4 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS4, "./NFe:cStat");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	pReg_nfe_ret->cStat = System.Convert.ToInt32(Node.InnerText);
                }

                const string strNS5 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS5, "./NFe:xMotivo");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	CopiarTexto(Node.InnerText,pReg_nfe_ret->xMotivo,300);
                }

                const string strNS6 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS6, "./NFe:cUF");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	CopiarTexto(Node.InnerText,pReg_nfe_ret->cUF,300);
                }
                const string strNS7 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS7, "./NFe:dhRecbto");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	CopiarTexto(Node.InnerText,pReg_nfe_ret->dhRecbto,300);
                }
                const string strNS8 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS8, "./NFe:tMed");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	pReg_nfe_ret->tMed = System.Convert.ToInt32(Node.InnerText);
                }
                const string strNS9 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS9, "./NFe:dhRetorno");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	CopiarTexto(Node.InnerText,pReg_nfe_ret->dhRetorno,300);
                }
                const string strNS10 = "http://www.portalfiscal.inf.br/nfe";
                Node = SelecionarNo(xmlDoc, xmlElement, "NFe", strNS10, "./NFe:xObs");
                if (Node != null && !string.IsNullOrEmpty(Node.InnerText)) 	 
	 
                {
                	CopiarTexto(Node.InnerText,pReg_nfe_ret->xObs,300);
                }
            }
	 }
	 else
	 {
		throw new System.Exception("não foi possível identificar o Schema e a versão");
	 }
	}catch(System.Exception ex	)	 
	
	{
		// The address of the record's m_pOpRetBase is passed, so the error handling writes into
		// the same record the caller supplied.
		TrataExcecaoBasica2(ex, c, &((*pReg_nfe_ret).m_pOpRetBase));
		 }
	}
}

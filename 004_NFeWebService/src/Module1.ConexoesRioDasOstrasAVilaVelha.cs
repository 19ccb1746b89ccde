/*
 * Supplies municipality-specific settings for the NFSe connections, and builds NF-e event messages
 * and temp file paths. Most NFSe methods take a pointer to a municipality's connection struct and
 * return a constant: a file prefix, an XML version, a namespace or a tag name. Others set a lot Id
 * attribute or build a viewing link from three values in a returned invoice document. The Santa
 * Maria and São Luis methods forward a message string to a SOAP proxy passed in as
 * SoapHttpClientProtocol. The FlyeNota methods unwrap response elements and rename tags in them.
 * The NF-e half assembles envEvento XML with string.Format and combines names with a temp
 * directory read straight from the connection struct's memory.
 */
using System;
using System.Web.Services.Protocols;
using System.Web.Services;
using System.Xml;
using nflwcf;

internal partial class Module1
{
     /// <summary>
     /// None of these constant getters reads the c pointer. The value depends only on which
     /// municipality's method is called, so calling it with a null or unset connection still
     /// returns the constant.
     /// </summary>
     internal static unsafe string NameSpaceRioDasOstras(CConexaoRioDasOstras* c)
     {
         return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
     }

     internal static unsafe string TagDataHoraCancelamentoRioDasOstras(CConexaoRioDasOstras* c)
     {
         return "DataHoraCancelamento";
     }

     /// <summary>
     /// Sets Id to "Lote_" followed by sNumLote, so lot 15 gives Lote_15. A null element is skipped
     /// without error, and SetAttribute replaces any Id already on the element.
     /// </summary>
     internal static unsafe void AtributoLoteRioDasOstras(CConexaoRioDasOstras* c, XmlElement eLote, string sNumLote)
     {
         if (eLote != null)
         {
             eLote.SetAttribute("Id", string.Format("Lote_{0}", sNumLote));
         }
     }

     /// <summary>
     /// Takes InscricaoMunicipal from under IdentificacaoPrestador, and Numero and
     /// CodigoVerificacao from under InfNfse. They fill the ccm, nf and cod query values. The
     /// values are inserted as they are, with no URL encoding.
     /// </summary>
     internal static unsafe string LinkNFSeRioDasOstras(CConexaoRioDasOstras* c, XmlDocument docXML)
     {
         string sCodigoVerifica;
         string sNumeroNota;
         // Pointer casts are not checked at run time. The shared helper reads the municipality
         // struct through the same memory as a CConexaoNFSeBase.
         string sInscricaoMunicipal = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "InscricaoMunicipal", docXML, 0, "IdentificacaoPrestador", true).InnerText;
         sNumeroNota = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "Numero", docXML, 0, "InfNfse", true).InnerText;
         // Hyphens are removed from the verification code, so AB-CD-12 becomes ABCD12 in the link.
         sCodigoVerifica = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "CodigoVerificacao", docXML, 0, "InfNfse", true).InnerText.Replace("-", "");
         string result;

         result = string.Format("https://spe.riodasostras.rj.gov.br/nfse/nfse.aspx?ccm={0}&nf={1}&cod={2}", sInscricaoMunicipal, sNumeroNota, sCodigoVerifica);

         return result;
     }
    
     /// <summary>
     /// Rio de Janeiro uses "1.00" for both the document and the sending version, and the same
     /// namespace for both.
     /// </summary>
     internal static unsafe string PrefixoArquivoRioDeJaneiro(CConexaoRioDeJaneiro* c)
     {
         return "nfseRioDeJaneiro_v";
     }

     internal static unsafe string VersaoXMLRioDeJaneiro(CConexaoRioDeJaneiro* c)
     {
         return "1.00";
     }

     internal static unsafe string VersaoEnvioXMLRioDeJaneiro(CConexaoRioDeJaneiro* c)
     {
         return "1.00";
     }

     internal static unsafe string NameSpaceRioDeJaneiro(CConexaoRioDeJaneiro* c)
     {
         return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
     }

     internal static unsafe string NameSpaceEnvioRioDeJaneiro(CConexaoRioDeJaneiro* c)
     {
         return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
     }

    /// <summary>
    /// Of the municipalities in this file, only Rio de Janeiro supplies a schema location.
    /// </summary>
    internal static unsafe string SchemaLocationRioDeJaneiro(CConexaoRioDeJaneiro* c)
     {
         return "http://notacarioca.rio.gov.br/WSNacional/XSD/1/nfse_pcrj_v01.xsd";
     }
     internal static unsafe string TagDataHoraCancelamentoRioDeJaneiro(CConexaoRioDeJaneiro* c)
     {
         return "DataHoraCancelamento";
     }

     /// <summary>
     /// Same rule as Rio das Ostras: capital-I Id with the value Lote_ plus the number, and a null
     /// element is ignored.
     /// </summary>
     internal static unsafe void AtributoLoteRioDeJaneiro(CConexaoRioDeJaneiro* c, XmlElement eLote, string sNumLote)
     {
         if (eLote != null)
         {
             eLote.SetAttribute("Id", string.Format("Lote_{0}", sNumLote));
         }
     }

     /// <summary>
     /// The lookups and the hyphen stripping match LinkNFSeRioDasOstras. Only the host and path of
     /// the link differ.
     /// </summary>
     internal static unsafe string LinkNFSeRioDeJaneiro(CConexaoRioDeJaneiro* c, XmlDocument docXML)
     {
         string sCodigoVerifica;
         string sNumeroNota;
         string sInscricaoMunicipal = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "InscricaoMunicipal", docXML, 0, "IdentificacaoPrestador", true).InnerText;
         sNumeroNota = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "Numero", docXML, 0, "InfNfse", true).InnerText;
         sCodigoVerifica = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "CodigoVerificacao", docXML, 0, "InfNfse", true).InnerText.Replace("-", "");
         string result;

         result = string.Format("https://notacarioca.rio.gov.br/nfse.aspx?ccm={0}&nf={1}&cod={2}", sInscricaoMunicipal, sNumeroNota, sCodigoVerifica);

         return result;
     }


     /// <summary>
     /// Salvador shares the versions and namespace values used by Rio de Janeiro. Only the file
     /// prefix differs.
     /// </summary>
     internal static unsafe string PrefixoArquivoSalvador(CConexaoSalvador* c)
     {
         return "nfseSalvador_v";
     }

     internal static unsafe string VersaoXMLSalvador(CConexaoSalvador* c)
     {
         return "1.00";
     }

     internal static unsafe string VersaoEnvioXMLSalvador(CConexaoSalvador* c)
     {
         return "1.00";
     }

     internal static unsafe string NameSpaceSalvador(CConexaoSalvador* c)
     {
         return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
     }

     internal static unsafe string NameSpaceEnvioSalvador(CConexaoSalvador* c)
     {
         return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
     }

    internal static unsafe string TagDataHoraCancelamentoSalvador(CConexaoSalvador* c)
     {
         return "DataHoraCancelamento";
     }

     /// <summary>
     /// Salvador writes a lowercase id attribute, unlike the capital Id used by both Rio
     /// municipalities and FlyeNota. XML attribute names are case-sensitive, so the two spellings
     /// are different attributes.
     /// </summary>
     internal static unsafe void AtributoLoteSalvador(CConexaoSalvador* c, XmlElement eLote, string sNumLote)
     {
         if (eLote != null)
         {
             eLote.SetAttribute("id", string.Format("Lote_{0}", sNumLote));
         }
     }

     /// <summary>
     /// Reads the same three elements as the Rio links, but keeps the verification code exactly as
     /// returned, hyphens included. The values go into the inscricao, nf and verificacao query
     /// values.
     /// </summary>
     internal static unsafe string LinkNFSeSalvador(CConexaoSalvador* c, XmlDocument docXML)
     {
         string sCodigoVerifica;
         string sNumeroNota;
         string sInscricaoMunicipal = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "InscricaoMunicipal", docXML, 0, "IdentificacaoPrestador", true).InnerText;
         sNumeroNota = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "Numero", docXML, 0, "InfNfse", true).InnerText;
         sCodigoVerifica = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "CodigoVerificacao", docXML, 0, "InfNfse", true).InnerText;
         string result;


         result = string.Format("https://nfse.salvador.ba.gov.br/site/contribuinte/nota/notaprint.aspx?inscricao={0}&nf={1}&verificacao={2}", sInscricaoMunicipal, sNumeroNota, sCodigoVerifica);

         return result;
     }


     /// <summary>
     /// Creates a new proxy on every call. Nothing here sets a URL, timeout or certificate on it.
     /// </summary>
     internal static unsafe SoapHttpClientProtocol ServicoSantaMaria(CConexaoSantaMaria* c)
     {
         return new SantaMaria_Pro.Servicos();
     }

     /// <summary>
     /// Each Santa Maria operation casts Service to SantaMaria_Pro.Servicos. Passing any other
     /// proxy type throws InvalidCastException before a request is sent. The reply string is
     /// returned unchanged.
     /// </summary>
     internal static unsafe string EnviarLoteRpsSantaMaria(CConexaoSantaMaria* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
     {
         return ((SantaMaria_Pro.Servicos)Service).RecepcionarLoteRps(sMensagemEnvio);
     }

     internal static unsafe string ConsultarLoteRpsSantaMaria(CConexaoSantaMaria* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
     {
         return ((SantaMaria_Pro.Servicos)Service).ConsultarLoteRps(sMensagemEnvio);
     }

     internal static unsafe string ConsultarNfsePorRpsSantaMaria(CConexaoSantaMaria* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
     {
         return ((SantaMaria_Pro.Servicos)Service).ConsultaNFSePorRPS(sMensagemEnvio);
     }

     internal static unsafe string CancelarNfseSantaMaria(CConexaoSantaMaria* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
     {
         return ((SantaMaria_Pro.Servicos)Service).CancelarNfse(sMensagemEnvio);
     }

     /// <summary>
     /// Santa Maria is the only municipality here with a call to look up the viewing URL for an
     /// invoice.
     /// </summary>
     internal static unsafe string ConsultarUrlVisualizacaoNfseSantaMaria(CConexaoSantaMaria* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
     {
         return ((SantaMaria_Pro.Servicos)Service).ConsultarUrlVisualizacaoNfse(sMensagemEnvio);
     }

     /// <summary>
     /// São José returns the prefix exactly as written. Its versions and namespace match
     /// Salvador's.
     /// </summary>
     internal static unsafe string PrefixoArquivoSaoJose(CConexaoSaoJose* c)
     {
         return "nfseGaspar_v";
     }

     internal static unsafe string VersaoXMLSaoJose(CConexaoSaoJose* c)
     {
         return "1.00";
     }

     internal static unsafe string VersaoEnvioXMLSaoJose(CConexaoSaoJose* c)
     {
         return "1.00";
     }

     internal static unsafe string NameSpaceSaoJose(CConexaoSaoJose* c)
     {
         return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
     }

     internal static unsafe string NameSpaceEnvioSaoJose(CConexaoSaoJose* c)
     {
         return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
     }

    internal static unsafe string TagDataHoraCancelamentoSaoJose(CConexaoSaoJose* c)
     {
         return "DataHoraCancelamento";
     }

     /// <summary>
     /// Lowercase id, as for Salvador.
     /// </summary>
     internal static unsafe void AtributoLoteSaoJose(CConexaoSaoJose* c, XmlElement eLote, string sNumLote)
     {
         if (eLote != null)
         {
             eLote.SetAttribute("id", string.Format("Lote_{0}", sNumLote));
         }
     }


     /// <summary>
     /// São Leopoldo repeats the Salvador settings, apart from its own file prefix.
     /// </summary>
     internal static unsafe string PrefixoArquivoSaoLeopoldo(CConexaoSaoLeopoldo* c)
     {
         return "nfseSaoLeopoldo_v";
     }

     internal static unsafe string VersaoXMLSaoLeopoldo(CConexaoSaoLeopoldo* c)
     {
         return "1.00";
     }

     internal static unsafe string VersaoEnvioXMLSaoLeopoldo(CConexaoSaoLeopoldo* c)
     {
         return "1.00";
     }

     internal static unsafe string NameSpaceSaoLeopoldo(CConexaoSaoLeopoldo* c)
     {
         return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
     }

     internal static unsafe string NameSpaceEnvioSaoLeopoldo(CConexaoSaoLeopoldo* c)
     {
         return "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd";
     }

    internal static unsafe string TagDataHoraCancelamentoSaoLeopoldo(CConexaoSaoLeopoldo* c)
     {
         return "DataHoraCancelamento";
     }

     /// <summary>
     /// Lowercase id with the Lote_ prefix, and a null element is ignored.
     /// </summary>
     internal static unsafe void AtributoLoteSaoLeopoldo(CConexaoSaoLeopoldo* c, XmlElement eLote, string sNumLote)
     {
         if (eLote != null)
         {
             eLote.SetAttribute("id", string.Format("Lote_{0}", sNumLote));
         }
     }


     /// <summary>
     /// The São Luis operations need a SaoLuis_Pro.LoteRpsService instance. Otherwise the cast
     /// throws InvalidCastException. Each one maps to a lowercase proxy method (enviar,
     /// consultarLote, consultarNFSeRps, cancelar).
     /// </summary>
     internal static unsafe string EnviarLoteRpsSaoLuis(CConexaoSaoLuis* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
     {
         return ((SaoLuis_Pro.LoteRpsService)Service).enviar(sMensagemEnvio);
     }

     internal static unsafe string ConsultarLoteRpsSaoLuis(CConexaoSaoLuis* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
     {
         return ((SaoLuis_Pro.LoteRpsService)Service).consultarLote(sMensagemEnvio);
     }

     internal static unsafe string ConsultarNfsePorRpsSaoLuis(CConexaoSaoLuis* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
     {
         return ((SaoLuis_Pro.LoteRpsService)Service).consultarNFSeRps(sMensagemEnvio);
     }

     internal static unsafe string CancelarNfseSaoLuis(CConexaoSaoLuis* c, SoapHttpClientProtocol Service, string sMensagemEnvio)
     {
         return ((SaoLuis_Pro.LoteRpsService)Service).cancelar(sMensagemEnvio);
     }

     /// <summary>
     /// São Paulo uses its own namespace instead of the shared one, and a document version of "1"
     /// next to a sending version of "1.00".
     /// </summary>
     internal static unsafe string PrefixoArquivoSaoPaulo(CConexaoSaoPaulo* c)
     {
         return "nfseSaoPaulo_v";
     }

     internal static unsafe string VersaoXMLSaoPaulo(CConexaoSaoPaulo* c)
     {
         return "1";
     }

     internal static unsafe string VersaoEnvioXMLSaoPaulo(CConexaoSaoPaulo* c)
     {
         return "1.00";
     }

    internal static unsafe string NameSpaceSaoPaulo(CConexaoSaoPaulo* c)
     {
         return "http://www.prefeitura.sp.gov.br/nfe";
     }

     internal static unsafe string NameSpaceEnvioSaoPaulo(CConexaoSaoPaulo* c)
     {
         return "http://www.prefeitura.sp.gov.br/nfe";
     }
     

     /// <summary>
     /// Empty body: the header element is left as the caller built it.
     /// </summary>
     internal static unsafe void CabecalhoSaoPaulo(CConexaoSaoPaulo* c, XmlElement eCabec)
     {

     }

     /// <summary>
     /// Empty body: no lot attribute is set for São Paulo, whatever sNumLote is.
     /// </summary>
     internal static unsafe void AtributoLoteSaoPaulo(CConexaoSaoPaulo* c, XmlElement eLote, string sNumLote)
     {

     }

     internal static unsafe string AtributoIdSaoPaulo(CConexaoSaoPaulo* c)
     {
         return "";
     }

     /// <summary>
     /// All three values come from the ChaveNFe element, using the names InscricaoPrestador and
     /// NumeroNFe. Hyphens are stripped from the verification code before it goes into the link.
     /// </summary>
     internal static unsafe string LinkNFSeSaoPaulo(CConexaoSaoPaulo* c, XmlDocument docXML)
     {
         string sCodigoVerifica;
         string sNumeroNota;
         string sInscricaoMunicipal = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "InscricaoPrestador", docXML, 0, "ChaveNFe", true).InnerText;
         sNumeroNota = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "NumeroNFe", docXML, 0, "ChaveNFe", true).InnerText;
         sCodigoVerifica = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "CodigoVerificacao", docXML, 0, "ChaveNFe", true).InnerText.Replace("-", "");
         string result;

         result = string.Format("https://nfe.prefeitura.sp.gov.br/contribuinte/notaprint.aspx?inscricao={0}&nf={1}&verificacao={2}", sInscricaoMunicipal, sNumeroNota, sCodigoVerifica);

         return result;
     }

     /// <summary>
     /// FlyeNota uses its own namespace for both document and sending. It also uses "DataHora" as
     /// its date-time tag instead of "DataHoraCancelamento".
     /// </summary>
     internal static unsafe string PrefixoArquivoFlyeNota(CConexaoFlyeNota* c)
     {
         return "nfseFlyeNota_v";
     }

     internal static unsafe string VersaoXMLFlyeNota(CConexaoFlyeNota* c)
     {
         return "1.00";
     }

     internal static unsafe string VersaoEnvioXMLFlyeNota(CConexaoFlyeNota* c)
     {
         return "1.00";
     }

     internal static unsafe string NameSpaceFlyeNota(CConexaoFlyeNota* c)
     {
         return "http://www.betha.com.br/e-nota-contribuinte-ws";
     }

     internal static unsafe string NameSpaceEnvioFlyeNota(CConexaoFlyeNota* c)
     {
         return "http://www.betha.com.br/e-nota-contribuinte-ws";
     }

     /// <summary>
     /// Empty body: FlyeNota adds nothing to the header element.
     /// </summary>
     internal static unsafe void CabecalhoFlyeNota(CConexaoFlyeNota* c, XmlElement eCabec)
     {

     }

     internal static unsafe string TagDataHoraFlyeNota(CConexaoFlyeNota* c)
     {
         return "DataHora";
     }

     /// <summary>
     /// Capital-I Id with the Lote_ prefix, as for the Rio municipalities.
     /// </summary>
     internal static unsafe void AtributoLoteFlyeNota(CConexaoFlyeNota* c, XmlElement eLote, string sNumLote)
     {
         if (eLote != null)
         {
             eLote.SetAttribute("Id", string.Format("Lote_{0}", sNumLote));
         }
     }

     /// <summary>
     /// Turns the lot query into a lot status query and sends it through ConsultarSituacaoLote. On return,
     /// sXmlConsultaSituacao holds one of two things. If the reply contains Situacao 4, it holds
     /// the rewritten request and the method returns false. Otherwise it holds the reply with its
     /// root renamed to ConsultarLoteRpsResposta, and the method returns true.
     /// </summary>
     internal static unsafe bool TrataSituacaoLoteFlyeNota(CConexaoFlyeNota* c, ref string sXmlConsultaSituacao, Int32 iEnum)
     {
         var result = false;

         string xmlDoc;

         // Replace renames every occurrence, closing tag included, so the opening and closing
         // ConsultarLoteRpsEnvio tags both become ConsultarSituacaoLoteRpsEnvio. Any other text
         // containing that name is renamed too.
         var xmlDocS = sXmlConsultaSituacao.Replace("ConsultarLoteRpsEnvio", "ConsultarSituacaoLoteRpsEnvio");
         // The ref parameter is updated before the remote call. If ConsultarSituacaoLote throws,
         // the caller still holds the rewritten request.
         sXmlConsultaSituacao = xmlDocS;

         xmlDoc = ConsultarSituacaoLote((CConexaoNFSeBase*)c, xmlDocS);

         // A plain substring test on the raw reply. It matches only this exact spelling, with no
         // spaces or attributes, and a match anywhere in the reply counts.
         if (xmlDoc.Contains("<Situacao>4</Situacao>"))
         {
             return result;
         }

         // Renaming the reply's root to ConsultarLoteRpsResposta lets it be read like an ordinary
         // lot query reply. With Situacao 4 the reply is dropped and never reaches the caller.
         sXmlConsultaSituacao = xmlDoc.Replace("ConsultarSituacaoLoteRpsResposta", "ConsultarLoteRpsResposta");
         return !result;
     }

     /// <summary>
     /// The lookup here passes false as the last argument and checks the result for null. The other
     /// lookups in this file pass true and use the result directly.
     /// </summary>
     internal static unsafe string ExtraiLinkFlyeNota(CConexaoFlyeNota* c, XmlDocument docXML)
     {
         string sXMLLinkNfse;

         var oXmlNode = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "OutrasInformacoes", docXML, 0, "InfNfse", false);

         if (oXmlNode != null)
         {
             sXMLLinkNfse = oXmlNode.InnerText;

             if (sXMLLinkNfse.Contains("http://e-gov.betha.com.br/e-nota/"))
             {
                 // IndexOf finds the first occurrence of the fixed prefix. Substring then keeps
                 // everything from there to the end of OutrasInformacoes, so any text after the
                 // link stays in the result.
                 var iContLink = (ushort)sXMLLinkNfse.IndexOf("http://e-gov.betha.com.br/e-nota/");
                 return sXMLLinkNfse.Substring(iContLink, sXMLLinkNfse.Length - iContLink);
             }
         }

         // An empty string means the element is missing or holds no link with that prefix.
         return "";
     }

     /// <summary>
     /// LoadXml throws XmlException on malformed input. Unlike the other FlyeNota reply methods,
     /// this one returns OuterXml, so the EnviarLoteRpsResposta tags themselves stay in the result.
     /// </summary>
     internal static unsafe string RespostaEnviarLoteRpsFlyeNota(CConexaoFlyeNota* c, string sRespostaMsg)
     {
         XmlNode oXmlEnviarLoteRpsResposta;
         var xmlDocument = new XmlDocument();

         xmlDocument.LoadXml(sRespostaMsg);

         oXmlEnviarLoteRpsResposta = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "EnviarLoteRpsResposta", xmlDocument, 0, "", true);

         return oXmlEnviarLoteRpsResposta.OuterXml;
     }

     /// <summary>
     /// Returns only the content of ConsultarLoteRpsResposta. Every ComplNfse in that text, in tags
     /// or in data, becomes CompNfse.
     /// </summary>
     internal static unsafe string RespostaConsultarLoteRpsFlyeNota(CConexaoFlyeNota* c, string sRespostaMsg)
     {
         XmlNode oXmlConsultarLoteRpsResposta;
         var xmlDocument = new XmlDocument();

         xmlDocument.LoadXml(sRespostaMsg);

         oXmlConsultarLoteRpsResposta = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "ConsultarLoteRpsResposta", xmlDocument, 0, "", true);

         return oXmlConsultarLoteRpsResposta.InnerXml.Replace("ComplNfse", "CompNfse");
     }

     /// <summary>
     /// Same unwrap and ComplNfse rename, applied to ConsultarNfseRpsResposta.
     /// </summary>
     internal static unsafe string RespostaConsultarNfseRpsFlyeNota(CConexaoFlyeNota* c, string sRespostaMsg)
     {
         XmlNode oXmlConsultarNfseRpsResposta;
         var xmlDocument = new XmlDocument();

         xmlDocument.LoadXml(sRespostaMsg);

         oXmlConsultarNfseRpsResposta = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "ConsultarNfseRpsResposta", xmlDocument, 0, "", true);

         return oXmlConsultarNfseRpsResposta.InnerXml.Replace("ComplNfse", "CompNfse");
     }

     /// <summary>
     /// Same unwrap and rename, applied to ConsultarSituacaoLoteRpsResposta.
     /// </summary>
     internal static unsafe string RespostaConsultarSituacaoLoteRpsFlyeNota(CConexaoFlyeNota* c, string sRespostaMsg)
     {
         XmlNode oXmlConsultaSituacaoLoteRpsResposta;
         var xmlDocument = new XmlDocument();

         xmlDocument.LoadXml(sRespostaMsg);

         oXmlConsultaSituacaoLoteRpsResposta = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "ConsultarSituacaoLoteRpsResposta", xmlDocument, 0, "", true);

         return oXmlConsultaSituacaoLoteRpsResposta.InnerXml.Replace("ComplNfse", "CompNfse");
     }

     /// <summary>
     /// Two text replacements run on the inner XML. First any CancelarNfseReposta becomes
     /// CancelarNfseResposta, then ComplNfse becomes CompNfse.
     /// </summary>
     internal static unsafe string RespostaCancelarNfseFlyeNota(CConexaoFlyeNota* c, string sRespostaMsg)
     {
         string sRespostaMsg2;
         XmlNode oXmlCancelarNfseResposta;
         var xmlDocument = new XmlDocument();

         xmlDocument.LoadXml(sRespostaMsg);

         oXmlCancelarNfseResposta = ObterElementoObrigatorio((CConexaoNFSeBase*)c, "CancelarNfseResposta", xmlDocument, 0, "", true);

         sRespostaMsg2 = oXmlCancelarNfseResposta.InnerXml;

         sRespostaMsg2 = sRespostaMsg2.Replace("CancelarNfseReposta", "CancelarNfseResposta");

         return sRespostaMsg2.Replace("ComplNfse", "CompNfse");
     }

     /// <summary>
     /// Returns a slash-separated path of three element names instead of a single tag name.
     /// </summary>
     internal static unsafe string TagInfRPSVilaVelha(CConexaoVilaVelha* c)
     {
         return "InfDeclaracaoPrestacaoServico/Rps/IdentificacaoRps";
     }

     internal static unsafe string PrefixoArquivoVilaVelha(CConexaoVilaVelha* c)
     {
         return "nfseVilaVelha_v";
     }

     /// <summary>
     /// Vila Velha has a document version of "3" and a sending version of "2.01". Its namespace is
     /// shorter than the shared one the other municipalities use.
     /// </summary>
     internal static unsafe string VersaoXMLVilaVelha(CConexaoVilaVelha* c)
     {
         return "3";
     }

     internal static unsafe string VersaoEnvioXMLVilaVelha(CConexaoVilaVelha* c)
     {
         return "2.01";
     }

     internal static unsafe string NameSpaceVilaVelha(CConexaoVilaVelha* c)
     {
         return "http://www.abrasf.org.br/nfse.xsd";
     }

     internal static unsafe string NameSpaceEnvioVilaVelha(CConexaoVilaVelha* c)
     {
         return "http://www.abrasf.org.br/nfse.xsd";
     }

     /// <summary>
     /// A new array is built on each call, so a caller that changes it does not affect later calls.
     /// It holds exactly two codes.
     /// </summary>
     internal static unsafe string[] CodigosErroVilaVelha(CConexaoVilaVelha* c)
     {
         string[] result;

         result = new[] { "A31", "A32" };

         return result;
     }

     /// <summary>
     /// Uses "DataHora", like FlyeNota.
     /// </summary>
     internal static unsafe string TagDataHoraVilaVelha(CConexaoVilaVelha* c)
     {
         return "DataHora";
     }
     /// <summary>
     /// Returns true for exactly 22 values: 32 through 47, plus 58, 59, 61, 63, 64 and 92. Every
     /// other value, negatives included, gives false.
     /// </summary>
     internal static bool IsEspecialCertificado(Int32 c)
     {
         return (c == 32) || (c == 33) || (c == 34) || (c == 35) || (c == 36) || (c == 37) || (c == 38) || (c == 39) ||
             (c == 40) || (c == 41) || (c == 42) || (c == 43) || (c == 44) || (c == 45) || (c == 46) || (c == 47) ||
             (c == 58) || (c == 59) || (c == 61) || (c == 63) || (c == 64) || (c == 92);
     }

     /// <summary>
     /// Used as the xmlns on both envEvento and evento in all three event message builders.
     /// </summary>
     internal static string NameSpaceNFe()
     {
         return "http://www.portalfiscal.inf.br/nfe";
     }

     internal static string NameSpaceCTe()
     {
         return "http://www.portalfiscal.inf.br/cte";
     }


     /// <summary>
     /// Builds the correction-letter event request. The result is whatever ObterDeclaracaoXml returns, followed
     /// directly by the envEvento element. The one versao value fills four places: the envEvento
     /// and evento versao attributes, verEvento, and the detEvento versao attribute.
     /// </summary>
     internal static unsafe string MensagemCartaCorrecao(CConexaoWebServiceNFeBase* c, string idLote,
    string infEvento_Id,
    UInt16 infEvento_cOrgao,
    SByte cAmbiente,
    Int32 bCNPJ,
    string infEvento_CNPJouCPF,
    string infEvento_chNFe,
    string infEvento_dhEvento,
    string infEvento_tpEvento,
    string infEvento_nSeqEvento,
    string detEvento_descEvento,
    string detEvento_xCorrecao,
    string versao)
     {
         string result;
         // This fixed text goes into xCondUso as it is, with no escaping. The caller cannot change
         // it.
         string str = "A Carta de Correcao e disciplinada pelo paragrafo 1o-A do art. 7o do Convenio S/N, de 15 de dezembro de 1970 e pode ser utilizada para regularizacao de erro ocorrido na emissao de documento fiscal, desde que o erro nao esteja relacionado com: I - as variaveis que determinam o valor do imposto tais como: base de calculo, aliquota, diferenca de preco, quantidade, valor da operacao ou da prestacao; II - a correcao de dados cadastrais que implique mudanca do remetente ou do destinatario; III - a data de emissao ou de saida.";
         string str3;
         // Any nonzero bCNPJ selects a CNPJ element and zero selects CPF. The number is not
         // checked either way.
         if (bCNPJ != 0)
             str3 = string.Format("<CNPJ>{0}</CNPJ>", infEvento_CNPJouCPF);
         else
             str3 = string.Format("<CPF>{0}</CPF>", infEvento_CNPJouCPF);

         // Only the correction text goes through EscaparTextoXml. Every other argument is inserted exactly as
         // passed, so callers must supply text that is already valid for XML.
         result = string.Format("{0}<envEvento xmlns='{1}' versao='{2}'><idLote>{3}</idLote><evento xmlns='{1}' versao='{2}'>" +
             "<infEvento Id='{4}'><cOrgao>{5}</cOrgao><tpAmb>{6}</tpAmb>{7}<chNFe>{8}</chNFe><dhEvento>{9}</dhEvento>" +
             "<tpEvento>{10}</tpEvento><nSeqEvento>{11}</nSeqEvento><verEvento>{2}</verEvento><detEvento versao='{2}'>" +
             "<descEvento>{12}</descEvento><xCorrecao>{13}</xCorrecao><xCondUso>{14}</xCondUso></detEvento></infEvento>" +
             "</evento></envEvento>",
             ObterDeclaracaoXml(c),
             NameSpaceNFe(),
             versao,
             idLote, infEvento_Id, infEvento_cOrgao, cAmbiente, str3, infEvento_chNFe,
             infEvento_dhEvento, infEvento_tpEvento, infEvento_nSeqEvento,
             detEvento_descEvento, EscaparTextoXml(detEvento_xCorrecao, false, true), str);

         return result;
     }

     /// <summary>
     /// The layout matches MensagemCartaCorrecao, except that detEvento carries nProt and xJust
     /// instead of xCorrecao and xCondUso. nProtocolo is written as a plain decimal integer.
     /// </summary>
     internal static unsafe string MensagemEventoCancelamento(CConexaoWebServiceNFeBase* c, string idLote,
            string infEvento_Id,
            UInt16 infEvento_cOrgao,
            SByte cAmbiente,
            Int32 bCNPJ,
            string infEvento_CNPJouCPF,
            string infEvento_chNFe,
            string infEvento_dhEvento,
            string infEvento_tpEvento,
            string infEvento_nSeqEvento,
            string detEvento_descEvento,
            Int64 detEvento_nProtocolo,
            string detEvento_xJust,
            string versao)
     {
         string result;
         string str2;

         // Same CNPJ or CPF choice: nonzero bCNPJ gives CNPJ.
         if (bCNPJ != 0)
             str2 = string.Format("<CNPJ>{0}</CNPJ>", infEvento_CNPJouCPF);
         else
             str2 = string.Format("<CPF>{0}</CPF>", infEvento_CNPJouCPF);

         // xJust is always present here, even when the justification is empty. It is escaped
         // through EscaparTextoXml, just like xCorrecao.
         result = string.Format("{0}<envEvento xmlns='{1}' versao='{2}'><idLote>{3}</idLote><evento xmlns='{1}' versao='{2}'>" +
             "<infEvento Id='{4}'><cOrgao>{5}</cOrgao><tpAmb>{6}</tpAmb>{7}<chNFe>{8}</chNFe><dhEvento>{9}</dhEvento>" +
             "<tpEvento>{10}</tpEvento><nSeqEvento>{11}</nSeqEvento><verEvento>{2}</verEvento><detEvento versao='{2}'>" +
             "<descEvento>{12}</descEvento><nProt>{13}</nProt><xJust>{14}</xJust></detEvento></infEvento>" +
             "</evento></envEvento>",
             ObterDeclaracaoXml(c), NameSpaceNFe(), versao, idLote, infEvento_Id, infEvento_cOrgao, cAmbiente, str2, infEvento_chNFe,
             infEvento_dhEvento, infEvento_tpEvento, infEvento_nSeqEvento,
             detEvento_descEvento, detEvento_nProtocolo, EscaparTextoXml(detEvento_xJust, false, true));

         return result;
     }

     /// <summary>
     /// A general event with only descEvento, plus xJust when one is given. The idLote, namespace
     /// and version placement match the other two builders.
     /// </summary>
     internal static unsafe string MensagemEvento(CConexaoWebServiceNFeBase* c, string idLote,
            string infEvento_Id,
            UInt16 infEvento_cOrgao,
            SByte cAmbiente,
            Int32 bCNPJ,
            string infEvento_CNPJouCPF,
            string infEvento_chNFe,
            string infEvento_dhEvento,
            string infEvento_tpEvento,
            string infEvento_nSeqEvento,
            string detEvento_descEvento,
            string detEvento_xJust,
            string versao)
     {
         string result;
         string str;
         string str2;

         str = string.Empty;
         // A null or empty justification leaves out the xJust element entirely. Otherwise the text
         // is escaped and wrapped in xJust.
         if (!string.IsNullOrEmpty(detEvento_xJust))
             str = string.Format("<xJust>{0}</xJust>", EscaparTextoXml(detEvento_xJust, false, true));

         if (bCNPJ != 0)
             str2 = string.Format("<CNPJ>{0}</CNPJ>", infEvento_CNPJouCPF);
         else
             str2 = string.Format("<CPF>{0}</CPF>", infEvento_CNPJouCPF);

         // Placeholder 13 is either nothing or the complete xJust element built above, so
         // detEvento ends right after descEvento when there is no justification.
         result = string.Format("{0}<envEvento xmlns='{1}' versao='{2}'><idLote>{3}</idLote><evento xmlns='{1}' versao='{2}'>" +
             "<infEvento Id='{4}'><cOrgao>{5}</cOrgao><tpAmb>{6}</tpAmb>{7}<chNFe>{8}</chNFe><dhEvento>{9}</dhEvento>" +
             "<tpEvento>{10}</tpEvento><nSeqEvento>{11}</nSeqEvento><verEvento>{2}</verEvento><detEvento versao='{2}'>" +
             "<descEvento>{12}</descEvento>{13}</detEvento></infEvento>" +
             "</evento></envEvento>",
         ObterDeclaracaoXml(c), NameSpaceNFe(), versao, idLote, infEvento_Id, infEvento_cOrgao, cAmbiente, str2, infEvento_chNFe,
         infEvento_dhEvento, infEvento_tpEvento, infEvento_nSeqEvento, detEvento_descEvento, str);

         return result;
     }

     /// <summary>
     /// Reads a null-terminated 8-bit string at a fixed byte offset inside the connection struct. A
     /// new string is built on every call, so a later change to that memory shows up in the next
     /// name. Every gerarNome method depends on this value.
     /// </summary>
     static unsafe string LerPathTemp(CConexaoWebServiceNFeBase* c)
     {
         return new string((sbyte*)((byte*)c + 904));
     }

     /// <summary>
     /// Path.Combine joins the temp directory and sID, then the suffix is appended. sID "abc" gives
     /// abc-envEvento.xml inside that directory. An absolute sID makes Path.Combine discard the
     /// directory.
     /// </summary>
     internal static unsafe string gerarNomeArquivoEvEnvio(CConexaoWebServiceNFeBase* c, string sID)
     {
         string str = System.IO.Path.Combine(LerPathTemp(c), sID);
         str = str + "-envEvento";
         return str + ".xml";

     }

     /// <summary>
     /// Same stem as the sending file, with -retEnvEvento, so the request and reply for one sID sit
     /// side by side.
     /// </summary>
     internal static unsafe string gerarNomeArquivoEvRetEnvio(CConexaoWebServiceNFeBase* c, string sID)
     {
         string str = System.IO.Path.Combine(LerPathTemp(c), sID);
         str = str + "-retEnvEvento";
         return str + ".xml";
     }

     /// <summary>
     /// The name comes from the current local time instead of a key, so it carries no link to any
     /// request.
     /// </summary>
     internal static unsafe string gerarNomeArquivoXmlPedidoStatusServico(CConexaoWebServiceNFeBase* c)
     {
         string str;
         string str3;
         string str4;
         DateTime time;

         time = DateTime.Now;
         // Removing ':' and '-' from this pattern leaves year, month and day digits, a T, then
         // hours, minutes and seconds. Two names made within the same second are identical.
         str4 = time.ToString("yyy-MM-ddTHH:mm:ss");
         str3 = "";
         str = System.IO.Path.Combine(LerPathTemp(c), str4.Replace(":", str3).Replace("-", str3));
         str = str + "-ped-sta";
         return str + ".xml";

     }

     /// <summary>
     /// Built exactly like the status request name, with -sta. Request and reply made in the same
     /// second share a stem.
     /// </summary>
     internal static unsafe string gerarNomeArquivoXmlStatusServico(CConexaoWebServiceNFeBase* c)
     {
         string str;
         string str3;
         string str4;
         DateTime time;

         time = DateTime.Now;
         str4 = time.ToString("yyy-MM-ddTHH:mm:ss");
         str3 = "";
         str = System.IO.Path.Combine(LerPathTemp(c), str4.Replace(":", str3).Replace("-", str3));
         str = str + "-sta";
         return str + ".xml";

     }

     /// <summary>
     /// Keyed by the access key, so repeating a query for the same key produces the same path.
     /// </summary>
     internal static unsafe string gerarNomeArquivoXmlPedidoSituacao(CConexaoWebServiceNFeBase* c, string sChaveAcesso)
     {
         string str = System.IO.Path.Combine(LerPathTemp(c), sChaveAcesso);
         str = str + "-ped-sit";
         return str + ".xml";
     }

     /// <summary>
     /// Reply counterpart of the situation request, suffix -sit.
     /// </summary>
     internal static unsafe string gerarNomeArquivoXmlSituacao(CConexaoWebServiceNFeBase* c, string sChaveAcesso)
     {
         string str = System.IO.Path.Combine(LerPathTemp(c), sChaveAcesso);
         str = str + "-sit";
         return str + ".xml";

     }

     /// <summary>
     /// Keyed by lot number, e.g. lot 42 gives 42-env-lot.xml.
     /// </summary>
     internal static unsafe string gerarNomeArquivoXmlEnvioLote(CConexaoWebServiceNFeBase* c, string sLote)
     {
         string str = System.IO.Path.Combine(LerPathTemp(c), sLote);
         str = str + "-env-lot";
         return str + ".xml";
     }

     /// <summary>
     /// Reply to a lot send, keyed by the same lot number, suffix -rec.
     /// </summary>
     internal static unsafe string gerarNomeArquivoXmlRetornoLote(CConexaoWebServiceNFeBase* c, string sLote)
     {
         string str = System.IO.Path.Combine(LerPathTemp(c), sLote);
         str = str + "-rec";
         return str + ".xml";
     }

     /// <summary>
     /// Keyed by receipt number, suffix -ped-rec.
     /// </summary>
     internal static unsafe string gerarNomeArquivoXmlPedidoConsultaRecibo(CConexaoWebServiceNFeBase* c, string sRecibo)
     {
         string str = System.IO.Path.Combine(LerPathTemp(c), sRecibo);
         str = str + "-ped-rec";
         return str + ".xml";

     }

     /// <summary>
     /// Protocol reply for the same receipt, suffix -pro-rec.
     /// </summary>
     internal static unsafe string gerarNomeArquivoXmlProtocoloConsultaRecibo(CConexaoWebServiceNFeBase* c, string sRecibo)
     {
         string str = System.IO.Path.Combine(LerPathTemp(c), sRecibo);
         str = str + "-pro-rec";
         return str + ".xml";
     }

     /// <summary>
     /// Keyed by the access key, suffix -ped-can.
     /// </summary>
     internal static unsafe string gerarNomeArquivoXmlPedidoCancelamentoNFe(CConexaoWebServiceNFeBase* c, string sChaveAcesso)
     {
         string str = System.IO.Path.Combine(LerPathTemp(c), sChaveAcesso);
         str = str + "-ped-can";
         return str + ".xml";
     }

     /// <summary>
     /// Cancellation reply, same key, suffix -can.
     /// </summary>
     internal static unsafe string gerarNomeArquivoXmlRetornoCancelamentoNFe(CConexaoWebServiceNFeBase* c, string sChaveAcesso)
     {
         string str = System.IO.Path.Combine(LerPathTemp(c), sChaveAcesso);
         str = str + "-can";
         return str + ".xml";
     }

     internal static unsafe string gerarNomeArquivoXmlPedidoInutilizacao(CConexaoWebServiceNFeBase* c, Int16 iUF, string ano, string cnpj, string mod, string serie, string nNFIni, string nNFFin)
     {
         string str;
         // The seven values are joined with no separator, and iUF is written as its decimal value.
         // Different splits of the same digits therefore give the same name.
         str = System.IO.Path.Combine(LerPathTemp(c), string.Format("{0}{1}{2}{3}{4}{5}{6}", iUF, ano, cnpj, mod, serie, nNFIni, nNFFin));
         str = str + "-ped-inu";
         return str + ".xml";

     }

     internal static unsafe string gerarNomeArquivoXmlRetornoInutlizacao(CConexaoWebServiceNFeBase* c, Int16 iUF, string ano, string cnpj, string mod, string serie, string nNFIni, string nNFFin)
     {
         string str;
         // Same joined stem as the request, suffix -inu.
         str = System.IO.Path.Combine(LerPathTemp(c), string.Format("{0}{1}{2}{3}{4}{5}{6}", iUF, ano, cnpj, mod, serie, nNFIni, nNFFin));
         str = str + "-inu";
         return str + ".xml";

     }

     internal static unsafe string gerarNomeArquivoXmlEnvioContingencia(CConexaoWebServiceNFeBase* c, SByte tpAmb, string cnpj)
     {
         string str;
         string str2;
         string str3;
         DateTime time;

         time = DateTime.Now;
         str3 = time.ToString("yyy-MM-ddTHH:mm:ss");
         str2 = "";
         // Gives tpAmb, a hyphen, the CNPJ, a hyphen and the compacted local timestamp, then
         // -envDPEC.xml.
         str = System.IO.Path.Combine(LerPathTemp(c), string.Format("{0}-{1}-{2}", tpAmb, cnpj, str3.Replace(":", str2).Replace("-", str2)));
         str = str + "-envDPEC";
         return str + ".xml";
     }

     internal static unsafe string gerarNomeArquivoXmlRetornoContingencia(CConexaoWebServiceNFeBase* c, SByte tpAmb, string cnpj)
     {
         string str;
         string str2;
         string str3;
         DateTime time;

         time = DateTime.Now;
         str3 = time.ToString("yyy-MM-ddTHH:mm:ss");
         str2 = "";
         // Same pattern with -retDPEC. It matches the sending name only when both are made within
         // the same second.
         str = System.IO.Path.Combine(LerPathTemp(c), string.Format("{0}-{1}-{2}", tpAmb, cnpj, str3.Replace(":", str2).Replace("-", str2)));
         str = str + "-retDPEC";
         return str + ".xml";
     }

     internal static unsafe string gerarNomeArquivoXmlPedidoConsultaContingencia(CConexaoWebServiceNFeBase* c, SByte tpAmb, string chNFe_ou_nRegDPEC)
     {
         // tpAmb and the key or registration number, joined by a hyphen. Repeating the query
         // overwrites the same name.
         string str = System.IO.Path.Combine(LerPathTemp(c), string.Format("{0}-{1}", tpAmb, chNFe_ou_nRegDPEC));
         str = str + "-consDPEC";
         return str + ".xml";

     }

     internal static unsafe string gerarNomeArquivoXmlRetornoConsultaContingencia(CConexaoWebServiceNFeBase* c, SByte tpAmb, string chNFe_ou_nRegDPEC)
     {
         // Reply counterpart with -retConsDPEC.
         string str = System.IO.Path.Combine(LerPathTemp(c), string.Format("{0}-{1}", tpAmb, chNFe_ou_nRegDPEC));
         str = str + "-retConsDPEC";
         return str + ".xml";
     }

     /// <summary>
     /// Uses the timestamp alone, with no taxpayer data in the name.
     /// </summary>
     internal static unsafe string gerarNomeArquivoXmlPedidoConsultaCadastro(CConexaoWebServiceNFeBase* c)
     {
         string str;
         string str2;
         string str3;
         DateTime time;

         time = DateTime.Now;
         str3 = time.ToString("yyy-MM-ddTHH:mm:ss");
         str2 = "";
         str = System.IO.Path.Combine(LerPathTemp(c), str3.Replace(":", str2).Replace("-", str2));
         str = str + "-ped-consCad";
         return str + ".xml";
     }

     /// <summary>
     /// Timestamp name with -consCad. It pairs with the request only when both fall in the same
     /// second.
     /// </summary>
     internal static unsafe string gerarNomeArquivoXmlRetornoConsultaCadastro(CConexaoWebServiceNFeBase* c)
     {
         string str;
         string str2;
         string str3;
         DateTime time;

         time = DateTime.Now;
         str3 = time.ToString("yyy-MM-ddTHH:mm:ss");
         str2 = "";
         str = System.IO.Path.Combine(LerPathTemp(c), str3.Replace(":", str2).Replace("-", str2));
         str = str + "-consCad";
         return str + ".xml";
     }
}

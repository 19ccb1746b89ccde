using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

/// <summary>
/// The native steps that validated and signed a document (not in the repository), in managed code:
/// the document's type (Get_TipoXML) picks the schema, found in the connection's message folder, and
/// the tag to sign.
/// </summary>
internal unsafe partial class Module1
{
    internal static bool ValidarXML(CConexaoWebServiceNFeBase* c, XmlElement xmlElement, out string sErros)
    {
        CNFE_TipoXML tipo = Get_TipoXML(*c, xmlElement);
        if (tipo.m_iTipo == 0 || string.IsNullOrEmpty(tipo.m_ArquivoEsquema))
            throw new Exception("não foi possível identificar o Schema e a versão");
        var validador = new RENLELIO.CValidadorXMLNfe();
        bool bValido = validador.Faca(xmlElement, Path.Combine(c->m_sPathMsg, tipo.m_ArquivoEsquema), tipo.m_Namespace);
        sErros = validador.Erros;
        return bValido;
    }

    internal static void AssinarDocumento(CConexaoWebServiceNFeBase* c, XmlDocument xmlDoc, X509Certificate2 certificado)
    {
        CNFE_TipoXML tipo = Get_TipoXML(*c, xmlDoc.DocumentElement);
        if (string.IsNullOrEmpty(tipo.m_TagParaAssinar))
            throw new Exception("não foi possível identificar o Schema e a versão");
        AssinarElemento(c, xmlDoc, xmlDoc.DocumentElement, tipo.m_TagParaAssinar, tipo.m_Namespace, certificado);
    }
}

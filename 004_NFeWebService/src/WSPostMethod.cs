/*
 * Sends a hand-built SOAP request by HTTP POST and returns the first element of the response body.
 * Post runs the steps in a fixed order. getWebRequest creates the request with SOAPAction, timeout
 * and an optional proxy taken from the native record. The client certificate is attached,
 * montaEnvelope writes the envelope, and getSoapResponse reads the reply and extracts its element.
 */
using System;
using System.Text;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Xml;
using System.Web.Services.Protocols;

class WSPostMethod
{

	private static MemoryStream stringToStream(string dados)
	{
		// GetBytes adds no byte order mark, so the stream holds only the UTF-8 bytes of the text.
		UTF8Encoding encoder = new UTF8Encoding();

		MemoryStream DadosMemoria = new MemoryStream(encoder.GetBytes(dados));

		DadosMemoria.Seek(0, SeekOrigin.Begin);

		return DadosMemoria;
	}

	private unsafe static HttpWebRequest getWebRequest(string url,
                                                       string method,
                                                       tagREG_NFE_MESTRENFSE_NFSNFEPS* RegMestreNFSe)
	{

		HttpWebRequest webRequestObject = (HttpWebRequest)HttpWebRequest.Create(url);

        webRequestObject.Headers.Add("SOAPAction", method);
        webRequestObject.Method = "POST";
        // The record holds seconds: for example, 30 becomes a 30000 ms request timeout.
        webRequestObject.Timeout = RegMestreNFSe->NFSE_NFESE_TIMEOUT * 1000;

        // Each field is a fixed, null-terminated byte buffer inside the native record. new
        // string(sbyte*) reads up to the first zero byte using the system default code page.
        string NFSE_NFEPS_USUARIO = new string((sbyte*)&RegMestreNFSe->NFSE_NFEPS_USUARIO);
        string NFSE_NFEPS_SENHA = new string((sbyte*)&RegMestreNFSe->NFSE_NFEPS_SENHA);
        string NFSE_NFEPS_SERVIDORPROXY = new string((sbyte*)&RegMestreNFSe->NFSE_NFEPS_SERVIDORPROXY);
        string NFSE_NFESP_DOMINIO = new string((sbyte*)&RegMestreNFSe->NFSE_NFESP_DOMINIO);

		// A proxy is set only when a server name is present; the same user, password and domain
		// then authenticate both the request and the proxy.
		if (!String.IsNullOrEmpty(NFSE_NFEPS_SERVIDORPROXY))
		{
            webRequestObject.PreAuthenticate = true;
			webRequestObject.Credentials = new NetworkCredential(
                                NFSE_NFEPS_USUARIO,
                                NFSE_NFEPS_SENHA,
                                NFSE_NFESP_DOMINIO);
            webRequestObject.Proxy = new WebProxy(NFSE_NFEPS_SERVIDORPROXY,
                                            RegMestreNFSe->NFSE_NFEPS_SERVIDORPORTA);
            webRequestObject.Proxy.Credentials = new NetworkCredential(
                                NFSE_NFEPS_USUARIO,
                                NFSE_NFEPS_SENHA,
                                NFSE_NFESP_DOMINIO);
		}

        return webRequestObject;
    }

	private static void montaEnvelope(HttpWebRequest webRequest,
									  string content)
	{
		string soapStr = String.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
									   "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:e=\"http://www.betha.com.br/e-nota-contribuinte-ws\"  xmlns:xd=\"http://www.w3.org/2000/09/xmldsig#\">" +
									   "<soapenv:Header/>" +
									   "<soapenv:Body>" +
									   "{0}" +
									   "</soapenv:Body>" +
									   "</soapenv:Envelope>", content.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));

		MemoryStream membuffer = stringToStream(soapStr);
		// ContentLength has to be set before GetRequestStream and equals the UTF-8 byte count of
		// the whole envelope.
		webRequest.ContentLength = membuffer.Length;
		using (Stream ReqContent = webRequest.GetRequestStream())
			membuffer.WriteTo(ReqContent);
	}

	private static string getSoapResponse(HttpWebRequest webRequest)
	{
		string retorno = string.Empty;
		string soapResponse;
		using (WebResponse resposta = webRequest.GetResponse()) soapResponse = (new StreamReader(resposta.GetResponseStream())).ReadToEnd();
		XmlDocument xmlResponse = new XmlDocument();
		// No external entities or DTDs are resolved while the reply is parsed.
		xmlResponse.XmlResolver = null;
		xmlResponse.LoadXml(soapResponse);
		// Goes from the document to Envelope, then to its last child (the Body when a Header comes
		// first), then to the Body's first node, the operation's response element. HTTP error
		// statuses make GetResponse throw before this point.
		retorno = xmlResponse.LastChild.LastChild.FirstChild.OuterXml;

		return retorno;
	}

	public static unsafe string Post(string url,
									 string method,
									 string content,
									 X509Certificate2 certificate,
                                     tagREG_NFE_MESTRENFSE_NFSNFEPS* RegMestreNFSe)
	{
		HttpWebRequest webRequest = getWebRequest(url, method, RegMestreNFSe);

		// The certificate is added before the body is written, because writing opens the
		// connection that needs it.
		webRequest.ClientCertificates.Add(certificate);

		montaEnvelope(webRequest, content);

		return getSoapResponse(webRequest);
	}
}

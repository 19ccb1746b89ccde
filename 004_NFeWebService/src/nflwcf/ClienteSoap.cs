// Base of the tax authority's SOAP 1.2 clients (the generated proxies are not in the repository): an
// untyped Message client over the caller's binding, header nfeCabecMsg/cteCabecMsg (cUF, versaoDados) and
// body nfeDadosMsg/cteDadosMsg in the service namespace; the result is the first element of ...Result.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace nflwcf
{
    /// <summary>
    /// An Action and ReplyAction of "*" let the single untyped Invoke carry any SOAP action; Chamar
    /// sets the real action on each message.
    /// </summary>
    [ServiceContract]
    public interface IChamadaSoap
    {
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message Invoke(Message request);
    }

    public class CabecMsg
    {
        public string cUF { get; set; }
        public string versaoDados { get; set; }
    }

    public class ClienteSoap<T> : ClientBase<T> where T : class, IChamadaSoap
    {
        /// <summary>
        /// The service namespace is used for the body wrapper, for both header children and as the
        /// prefix of the action.
        /// </summary>
        private readonly string m_Namespace;

        public ClienteSoap(Binding binding, EndpointAddress remoteAddress, string sNamespace) : base(binding, remoteAddress)
        {
            m_Namespace = sNamespace;
        }

        public XmlNode Chamar(string sOperacao, string sCabecalho, CabecMsg cabec, XmlNode xmlDados)
        {
            // The first three letters of the header name pick the body element, so "cteCabecMsg"
            // gives "cteDadosMsg". A name shorter than three characters throws.
            string prefixo = sCabecalho.Substring(0, 3);
            var doc = new XmlDocument();
            XmlElement dados = doc.CreateElement(prefixo + "DadosMsg", m_Namespace);
            dados.AppendChild(doc.ImportNode(xmlDados, true));
            Message pedido = Message.CreateMessage(Endpoint.Binding.MessageVersion, m_Namespace + "/" + sOperacao, new XmlNodeReader(dados));
            pedido.Headers.Add(new CabecalhoMsg(sCabecalho, m_Namespace, cabec));
            Message resposta = Channel.Invoke(pedido);
            // A fault reply is rethrown as FaultException, with up to 65536 bytes of the fault
            // read into it.
            if (resposta.IsFault)
                throw new FaultException(MessageFault.CreateFault(resposta, 65536), resposta.Headers.Action);
            var retorno = new XmlDocument { PreserveWhitespace = true };
            retorno.Load(resposta.GetReaderAtBodyContents());
            // Whitespace is preserved, so text nodes come before the first element and are
            // skipped. The first element child of the body's root is returned, or null if there is
            // none.
            foreach (XmlNode no in retorno.DocumentElement.ChildNodes)
                if (no is XmlElement)
                    return no;
            return null;
        }

        private class CabecalhoMsg : MessageHeader
        {
            private readonly string m_Nome, m_Ns;
            private readonly CabecMsg m_Cabec;
            public CabecalhoMsg(string nome, string ns, CabecMsg cabec) { m_Nome = nome; m_Ns = ns; m_Cabec = cabec; }
            public override string Name => m_Nome;
            public override string Namespace => m_Ns;
            protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
            {
                // cUF is written before versaoDados, and both go in the service namespace given to
                // the constructor.
                writer.WriteElementString("cUF", m_Ns, m_Cabec.cUF);
                writer.WriteElementString("versaoDados", m_Ns, m_Cabec.versaoDados);
            }
        }
    }
}

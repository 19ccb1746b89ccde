/*
 * Runs each RPS/NFS-e operation for Canoas through a new proxy from the WSDL_ABACO nested types,
 * one proxy per call. Each method reads WSDL_ABACO.cAmbiente at call time to choose the endpoint
 * and passes it through ServicoNFSe.EnderecoCanoas. It then lets Module1.ConfigurarServico prepare
 * the proxy with the certificate and the master record pointer, and only after that calls Execute
 * with the header and data messages. WSDL_ABACO.cAmbiente is a separate field from
 * Recife.cAmbiente, so each one has to be set on its own.
 */
namespace NFSeWebService.RS
{
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Marked unsafe because every method takes a pointer parameter. Deriving from WSDL_ABACO is
    /// what gives access to its protected nested proxy classes.
    /// </summary>
    unsafe
    public class Canoas : WSDL_ABACO
    {
        /// <summary>
        /// regMestre is only forwarded to ConfigurarServico and is never dereferenced here, so the
        /// caller must keep the struct it points to valid until the call returns.
        /// </summary>
        public string RecepcionarLoteRps(string sCabecalho, string sMensagemXML, X509Certificate2 cer, tagREG_NFE_MESTRE_NFSNFEPS* regMestre)
        {
            string sURL = null;
            // Code 2 picks the homologation servlet over plain HTTP and 1 the production servlet
            // over HTTPS. Any other code leaves sURL null, and that null is what EnderecoCanoas
            // receives.
            if (WSDL_ABACO.cAmbiente == 2) // homologacao
                sURL = "http://www.e-nfs.com.br/canoas_homologa/servlet/arecepcionarloterps";
            else if (WSDL_ABACO.cAmbiente == 1) // producao
                sURL = "https://www.e-nfs.com.br/e-nfs_canoas/servlet/arecepcionarloterps";

            WSDL_ABACO.RecepcionarLoteRPS rps = new WSDL_ABACO.RecepcionarLoteRPS(ServicoNFSe.EnderecoCanoas(sURL));
            // Configuration comes before Execute, so whatever ConfigurarServico sets on the proxy
            // applies to this request.
            Module1.ConfigurarServico(rps, cer, regMestre);
            // sCabecalho fills the Nfsecabecmsg parameter and sMensagemXML fills Nfsedadosmsg, in
            // that order.
            return(rps.Execute(sCabecalho, sMensagemXML));
        }

        public string ConsultarLoteRps(string sCabecalho, string sMensagemXML, X509Certificate2 cer, tagREG_NFE_MESTRE_NFSNFEPS* regMestre)
        {
            string sURL = null;
            // Same selection as in RecepcionarLoteRps; only the servlet name at the end of each
            // URL differs between methods.
            if (WSDL_ABACO.cAmbiente == 2) // homologacao
                sURL = "http://www.e-nfs.com.br/canoas_homologa/servlet/aconsultarloterps";
            else if (WSDL_ABACO.cAmbiente == 1) // producao
                sURL = "https://www.e-nfs.com.br/e-nfs_canoas/servlet/aconsultarloterps";

            WSDL_ABACO.ConsultarLoteRPS lote = new WSDL_ABACO.ConsultarLoteRPS(ServicoNFSe.EnderecoCanoas(sURL));
            Module1.ConfigurarServico(lote, cer, regMestre);
            return(lote.Execute(sCabecalho, sMensagemXML));
        }

        public string ConsultarNfsePorRps(string sCabecalho, string sMensagemXML, X509Certificate2 cer, tagREG_NFE_MESTRE_NFSNFEPS* regMestre)
        {
            string sURL = null;
            if (WSDL_ABACO.cAmbiente == 2) // homologacao
                sURL = "http://www.e-nfs.com.br/canoas_homologa/servlet/aconsultarnfseporrps";
            else if (WSDL_ABACO.cAmbiente == 1) // producao
                sURL = "https://www.e-nfs.com.br/e-nfs_canoas/servlet/aconsultarnfseporrps";

            WSDL_ABACO.ConsultarNfsePorRPS rps = new WSDL_ABACO.ConsultarNfsePorRPS(ServicoNFSe.EnderecoCanoas(sURL));
            Module1.ConfigurarServico(rps, cer, regMestre);
            return(rps.Execute(sCabecalho, sMensagemXML));
        }

        public string CancelarNfse(string sCabecalho, string sMensagemXML, X509Certificate2 cer, tagREG_NFE_MESTRE_NFSNFEPS* regMestre)
        {
            string sURL = null;
            // Example: with cAmbiente = 1 this picks the production cancel servlet over HTTPS, and
            // with 2 the homologation one over plain HTTP.
            if (WSDL_ABACO.cAmbiente == 2) // homologacao
                sURL = "http://www.e-nfs.com.br/canoas_homologa/servlet/acancelarnfse";
            else if (WSDL_ABACO.cAmbiente == 1) // producao
                sURL = "https://www.e-nfs.com.br/e-nfs_canoas/servlet/acancelarnfse";

            WSDL_ABACO.CancelarNFSe nfse = new WSDL_ABACO.CancelarNFSe(ServicoNFSe.EnderecoCanoas(sURL));
            Module1.ConfigurarServico(nfse, cer, regMestre);
            return(nfse.Execute(sCabecalho, sMensagemXML));
        }

        public string ConsultarNfse(string sCabecalho, string sMensagemXML, X509Certificate2 cer, tagREG_NFE_MESTRE_NFSNFEPS* regMestre)
        {
            string sURL = null;
            if (WSDL_ABACO.cAmbiente == 2) // homologacao
                sURL = "http://www.e-nfs.com.br/canoas_homologa/servlet/aconsultarnfse";
            else if (WSDL_ABACO.cAmbiente == 1) // producao
                sURL = "https://www.e-nfs.com.br/e-nfs_canoas/servlet/aconsultarnfse";

            WSDL_ABACO.ConsultarNFSe nfse = new WSDL_ABACO.ConsultarNFSe(ServicoNFSe.EnderecoCanoas(sURL));
            Module1.ConfigurarServico(nfse, cer, regMestre);
            return(nfse.Execute(sCabecalho, sMensagemXML));
        }

        public string ConsultarSituacaoLoteRps(string sCabecalho, string sMensagemXML, X509Certificate2 cer, tagREG_NFE_MESTRE_NFSNFEPS* regMestre)
        {
            string sURL = null;
            if (WSDL_ABACO.cAmbiente == 2) // homologacao
                sURL = "http://www.e-nfs.com.br/canoas_homologa/servlet/aconsultarsituacaoloterps";
            else if (WSDL_ABACO.cAmbiente == 1) // producao
                sURL = "https://www.e-nfs.com.br/e-nfs_canoas/servlet/aconsultarsituacaoloterps";

            WSDL_ABACO.ConsultarSituacaoLoteRPS lote = new WSDL_ABACO.ConsultarSituacaoLoteRPS(ServicoNFSe.EnderecoCanoas(sURL));
            // Here too the proxy is configured before use, and the reply string is returned
            // directly without inspection.
            Module1.ConfigurarServico(lote, cer, regMestre);
            return(lote.Execute(sCabecalho, sMensagemXML));
        }
    }
}

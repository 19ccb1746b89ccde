// Stand-in server (stubs/): the operation of each NF-e/CT-e service as its WSDL (Esquemas/*.wsdl) names it,
// for a request whose SOAP action gives none (routing by the last segment of the URL path).
using System.Collections.Generic;

namespace ServidorWebService
{
    public static class Wsdl
    {
        static readonly Dictionary<string, string> Operacoes = new Dictionary<string, string>
        {
            ["NfeStatusServico2"] = "nfeStatusServicoNF2", ["NfeStatusServico"] = "NfeStatusServicoNF", ["NfeStatusServico3"] = "nfeStatusServicoNF",
            ["NfeAutorizacao"] = "nfeAutorizacaoLote", ["NfeAutorizacao3"] = "nfeAutorizacaoLote",
            ["NfeRetAutorizacao"] = "nfeRetAutorizacaoLote", ["NfeRetAutorizacao3"] = "nfeRetAutorizacao",
            ["NfeInutilizacao2"] = "nfeInutilizacaoNF2", ["NfeInutilizacao"] = "nfeInutilizacaoNF", ["NfeInutilizacao3"] = "nfeInutilizacaoNF",
            ["NfeConsulta2"] = "nfeConsultaNF2", ["NfeConsulta"] = "nfeConsultaNF", ["NfeConsulta3"] = "nfeConsultaNF",
            ["CadConsultaCadastro2"] = "consultaCadastro2", ["NFeDistribuicaoDFe"] = "nfeDistDFeInteresse",
            ["RecepcaoEvento"] = "nfeRecepcaoEvento", ["NfeConsultaDest"] = "nfeConsultaNFDest", ["NfeDownloadNF"] = "nfeDownloadNF",
            ["NfeCancelamento2"] = "nfeCancelamentoNF2", ["CteStatusServico"] = "cteStatusServicoCT", ["CteConsulta"] = "cteConsultaCT",
            ["CteRecepcaoEvento"] = "cteRecepcaoEvento",
        };

        public static string Operacao(string servico) => Operacoes.TryGetValue(servico ?? "", out var operacao) ? operacao : null;
    }
}

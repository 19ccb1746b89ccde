// Stand-in server (stubs/): São Paulo's query of an NFS-e by its RPS (PedidoConsultaNFe -> RetornoConsulta),
// answered from the batches this server keeps; errors as São Paulo writes them, Erro under the root.
// Ginfes: its replies carry the prefix ns3 on every element; São Paulo's, Erro and Alerta under the root.
using System.Linq;
using System.Xml.Linq;

namespace ServidorWebService
{
    public partial class Servidor
    {
        XElement RespostaNFSeSaoPaulo(XElement d)
        {
            if (d.Name.LocalName != "PedidoConsultaNFe")
                return null;
            var chave = Elemento(d, "ChaveRPS");
            var nota = AcharNota(n => n.Rps == V(chave, "NumeroRPS") && (V(chave, "SerieRPS") ?? "") == (n.Serie ?? ""));
            return ComNamespace(new XElement("RetornoConsulta", E("Cabecalho", E("Sucesso", nota != null ? "true" : "false")),
                nota == null ? E("Erro", E("Codigo", 1305), E("Descricao", "RPS nao encontrado"))
                : E("NFe", E("ChaveNFe", E("InscricaoPrestador", V(chave, "InscricaoPrestador")), E("NumeroNFe", nota.Numero), E("CodigoVerificacao", nota.Codigo)),
                    new XElement(chave), E("StatusNFe", nota.Cancelada ? "C" : "N"))), d.Name.Namespace);
        }
    
        /// <summary>Ginfes: the prefix ns3 on every element; São Paulo: Erro and Alerta straight under the root.</summary>
        static XElement FormaDaCidade(XElement e)
        {
            if (e != null && e.Name.NamespaceName.Contains("ginfes.com.br"))
                e.Add(new XAttribute(XNamespace.Xmlns + "ns3", e.Name.NamespaceName));
            if (e != null && e.Name.NamespaceName == "http://www.prefeitura.sp.gov.br/nfe")
                foreach (var lista in e.Elements().Where(x => x.Name.LocalName == "Erros" || x.Name.LocalName == "Alertas").ToList())
                {
                    lista.AddAfterSelf(lista.Elements());
                    lista.Remove();
                }
            return e;
        }
    }
}

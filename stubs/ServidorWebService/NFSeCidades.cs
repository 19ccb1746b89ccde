// Stand-in server (stubs/): São Paulo's queries, by RPS (PedidoConsultaNFe) and by batch (PedidoConsultaLote),
// answered with RetornoConsulta from the batches this server keeps; errors as São Paulo writes them, Erro under the root.
// Ginfes: its replies carry the prefix ns3 on every element; São Paulo's, Erro and Alerta under the root.
// Fisslex: its batch's situation as the text that Fisslex's ConsultarSituacaoLote reads.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ServidorWebService
{
    public partial class Servidor
    {
        /// <summary>One NFe per NFS-e: the NFS-e of the RPS asked for, or every NFS-e of the batch.</summary>
        XElement RespostaNFSeSaoPaulo(XElement d)
        {
            List<NotaNFSe> notas;
            var chave = Elemento(d, "ChaveRPS");
            if (d.Name.LocalName == "PedidoConsultaLote")
                notas = m_LotesNFSe.TryGetValue(V(d, "NumeroLote") ?? "", out var lote) ? lote.Notas : new List<NotaNFSe>();
            else if (d.Name.LocalName == "PedidoConsultaNFe")
                notas = new[] { AcharNota(n => n.Rps == V(chave, "NumeroRPS") && (V(chave, "SerieRPS") ?? "") == (n.Serie ?? "")) }.Where(n => n != null).ToList();
            else
                return null;
            return ComNamespace(new XElement("RetornoConsulta", E("Cabecalho", E("Sucesso", notas.Count > 0 ? "true" : "false")),
                notas.Count == 0 ? E("Erro", E("Codigo", chave == null ? 1 : 1305), E("Descricao", chave == null ? "Lote nao encontrado" : "RPS nao encontrado")) : null,
                notas.Select(n => E("NFe", E("ChaveNFe", E("InscricaoPrestador", n.Inscricao), E("NumeroNFe", n.Numero), E("CodigoVerificacao", n.Codigo)),
                    E("ChaveRPS", E("InscricaoPrestador", n.Inscricao), E("SerieRPS", n.Serie), E("NumeroRPS", n.Rps)), E("StatusNFe", n.Cancelada ? "C" : "N")))), d.Name.Namespace);
        }

        /// <summary>
        /// Fisslex: ConsultarSituacaoLote tells a processed batch by the text "&lt;Situacao &gt;4&lt;/Situacao&gt;" (or the plain element). The raw POST client hands
        /// on the body's first node written again (OuterXml), which drops that space from an element; the text of a
        /// CDATA section goes through as it is. So the reply goes as text, its Situacao in that spelling.
        /// </summary>
        static XElement FormaFisslex(XElement resposta) =>
            E("ConsultarSituacaoLoteRpsResponse", E("return", new XCData(resposta.ToString(SaveOptions.DisableFormatting).Replace("<Situacao>", "<Situacao >"))));
    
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

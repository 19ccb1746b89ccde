// Stand-in server (stubs/): the cities' NFS-e replies (ABRASF and its cities, DSF and São Paulo,
// Caxias do Sul, IPM), computed from the request. Each RPS sent gets an NFS-e number and a
// verification code, kept for the later queries and the cancellation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace ServidorWebService
{
    public partial class Servidor
    {
        class NotaNFSe
        {
            public string Rps, Serie, Tipo, Numero, Codigo, Data, Inscricao;
            public bool Cancelada;
        }

        class LoteNFSe
        {
            public string Numero, Protocolo;
            public List<NotaNFSe> Notas;
            /// <summary>Sent with LoteRps Id (Fisslex, Maracanaú, Ginfes, FlyeNota).</summary>
            public bool ComId;
        }

        readonly Dictionary<string, LoteNFSe> m_LotesNFSe = new Dictionary<string, LoteNFSe>();
        int m_NumeroNFSe;

        XElement RespostaNFSe(XElement d)
        {
            string nome = d.Name.LocalName;
            switch (nome)
            {
                case "EnviarLoteRpsEnvio": return EnviarLoteRps(d);
                case "ConsultarSituacaoLoteRpsEnvio": return SituacaoLote(d);
                case "ConsultarLoteRpsEnvio": return ConsultarLote(d, l => new object[] { E("ListaNfse", l.Notas.Select(CompNfse)) });
                case "ConsultarNfseRpsEnvio": return ConsultarNfseRps(d);
                case "CancelarNfseEnvio": return CancelarNfse(d);
                case "ReqEnvioLoteRPS":
                case "PedidoEnvioLoteRPS": return EnvioLoteDSF(d);
                case "ReqConsultaLote":
                case "ReqConsultaNFSeRPS": return ConsultaDSF(d);
                case "ReqCancelamentoNFSe":
                case "PedidoCancelamentoNFe": return CancelamentoDSF(d);
                case "envioLote": return EnvioLoteCaxias(d);
                case "pedidoStatusLote": return StatusLoteCaxias(d);
                default: return RespostaNFSeSaoPaulo(d);
            }
        }

        // ---- ABRASF (1.0, 2.00 and the cities on it): reply "...Resposta" in the request's namespace ----

        XElement EnviarLoteRps(XElement d)
        {
            var rps = d.Descendants().Where(e => e.Name.LocalName == "IdentificacaoRps").ToList();
            string quantidade = V(d, "QuantidadeRps");
            string erro = V(d, "NumeroLote") == null ? "NumeroLote ausente" : rps.Count == 0 ? "Rps ausente"
                : quantidade != null && quantidade != rps.Count.ToString() ? "QuantidadeRps difere do numero de RPS do lote" : null;
            if (erro != null)
                return Abrasf(d, MensagemRetorno("E160", "Arquivo em desacordo com o XML Schema: " + erro));
            if (rps.Any(r => AcharNota(n => n.Rps == V(r, "Numero") && n.Serie == V(r, "Serie")) != null))
                return Abrasf(d, MensagemRetorno("E10", "RPS ja informado"));
            var lote = NovoLote(V(d, "NumeroLote"), rps.Select(r => new NotaNFSe { Rps = V(r, "Numero"), Serie = V(r, "Serie"), Tipo = V(r, "Tipo") }));
            lote.ComId = Elemento(d, "LoteRps")?.Attribute("Id") != null;
            return Abrasf(d, E("NumeroLote", lote.Numero), E("DataRecebimento", DateTime.Now.ToString("s")), E("Protocolo", lote.Protocolo));
        }

        XElement ConsultarLote(XElement d, Func<LoteNFSe, object[]> conteudo) =>
            m_LotesNFSe.TryGetValue(V(d, "Protocolo") ?? "", out var lote) ? Abrasf(d, conteudo(lote))
                : Abrasf(d, MensagemRetorno("E86", "Numero do protocolo nao encontrado"));

        /// <summary>
        /// Situacao 4 for a batch processed here, 1 (not received) for a protocol this server never gave. A batch with
        /// an Id asked in the ABRASF 1.0 namespace is Fisslex's (or Maracanaú's: its messages are the same): Fisslex's form.
        /// </summary>
        XElement SituacaoLote(XElement d)
        {
            m_LotesNFSe.TryGetValue(V(d, "Protocolo") ?? "", out var lote);
            // Every batch here is processed when it is sent, so Situacao is only 4 or 1, while the
            // ABRASF city servers can also answer 2 (not yet processed) or 3 (processed with
            // errors).
            var resposta = Abrasf(d, lote != null ? E("NumeroLote", lote.Numero) : null, E("Situacao", lote != null ? 4 : 1));
            return lote != null && lote.ComId && d.Name.NamespaceName == "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd" ? FormaFisslex(resposta) : resposta;
        }

        XElement ConsultarNfseRps(XElement d)
        {
            var nota = AcharNota(n => n.Rps == V(d, "Numero") && n.Serie == V(d, "Serie"));
            return nota == null ? Abrasf(d, MensagemRetorno("E4", "Esse RPS nao foi enviado para a nossa base de dados"))
                : Abrasf(d, CompNfse(nota));
        }

        XElement CancelarNfse(XElement d)
        {
            var nota = AcharNota(n => n.Numero == V(Elemento(d, "IdentificacaoNfse"), "Numero"));
            if (nota == null || nota.Cancelada)
                return Abrasf(d, MensagemRetorno(nota == null ? "E78" : "E79", nota == null ? "NFS-e nao encontrada" : "NFS-e ja esta cancelada"));
            nota.Cancelada = true;
            return Abrasf(d, E("Cancelamento", E("Confirmacao", Elemento(d, "Pedido"), E("DataHoraCancelamento", DateTime.Now.ToString("s")))));
        }

        static XElement Abrasf(XElement pedido, params object[] conteudo) =>
            ComNamespace(E(pedido.Name.LocalName.Replace("Envio", "Resposta"), conteudo), pedido.Name.Namespace);

        static XElement MensagemRetorno(string codigo, string mensagem) =>
            E("ListaMensagemRetorno", E("MensagemRetorno", E("Codigo", codigo), E("Mensagem", mensagem), E("Correcao", "")));

        /// <summary>
        /// In this stub the cancellation's DataHoraCancelamento is the NFS-e's issue time (Data),
        /// not the moment it was cancelled, which is the time the city servers give.
        /// </summary>
        static XElement CompNfse(NotaNFSe n) => E("CompNfse", E("Nfse", E("InfNfse", E("Numero", n.Numero), E("CodigoVerificacao", n.Codigo),
            E("DataEmissao", n.Data), E("IdentificacaoRps", E("Numero", n.Rps), E("Serie", n.Serie), E("Tipo", n.Tipo)))),
            n.Cancelada ? E("NfseCancelamento", E("Confirmacao", E("DataHoraCancelamento", n.Data))) : null);

        // ---- DSF ("Req...") and São Paulo ("Pedido..."): reply "Retorno..." with Cabecalho/Sucesso, Alertas, Erros ----

        XElement EnvioLoteDSF(XElement d)
        {
            var rps = d.Descendants().Where(e => e.Name.LocalName == "RPS").ToList();
            string quantidade = V(d, "QtdRPS");
            string erro = V(d, "CPFCNPJRemetente") == null && V(d, "CNPJ") == null ? "CPFCNPJRemetente ausente" : rps.Count == 0 ? "RPS ausente"
                : quantidade != null && quantidade != rps.Count.ToString() ? "QtdRPS difere do numero de RPS do lote" : null;
            var lote = erro == null ? NovoLote(null, rps.Select(r => new NotaNFSe { Rps = V(r, "NumeroRPS"), Serie = V(r, "SerieRPS"), Tipo = "RPS", Inscricao = V(r, "InscricaoPrestador") })) : null;
            return Dsf(d, erro, lote == null ? null : E("InformacoesLote", E("NumeroLote", lote.Numero), Eco(d, "CPFCNPJRemetente"),
                    E("DataEnvioLote", DateTime.Now.ToString("s")), E("QtdNotasProcessadas", rps.Count), E("TempoProcessamento", 0)),
                lote == null ? null : E("ChavesNFSeRPS", lote.Notas.Select(n => E("ChaveNFSeRPS", E("ChaveNFe", E("NumeroNFe", n.Numero),
                    E("CodigoVerificacao", n.Codigo)), E("ChaveRPS", E("SerieRPS", n.Serie), E("NumeroRPS", n.Rps))))));
        }

        /// <summary>ReqConsultaLote: the batch by NumeroLote; ReqConsultaNFSeRPS: the NFS-e of each NumeroRPS (São Paulo's queries: NFSeCidades.cs).</summary>
        XElement ConsultaDSF(XElement d)
        {
            List<NotaNFSe> notas;
            if (d.Name.LocalName.EndsWith("Lote"))
                notas = m_LotesNFSe.TryGetValue(V(d, "NumeroLote") ?? "", out var lote) ? lote.Notas : null;
            else
                notas = d.Descendants().Where(e => e.Name.LocalName == "NumeroRPS").Select(r => AcharNota(n => n.Rps == r.Value)).ToList();
            string erro = notas == null ? "Lote nao encontrado" : notas.Contains(null) || notas.Count == 0 ? "RPS nao encontrado" : null;
            return Dsf(d, erro, null, erro != null ? null : E("ListaNFSe", notas.Select(n => E("ConsultaNFSe", E("NumeroNFe", n.Numero),
                E("CodigoVerificacao", n.Codigo), E("NumeroRPS", n.Rps), E("SerieRPS", n.Serie), E("DataEmissaoRPS", n.Data),
                E("SituacaoNFe", n.Cancelada ? "C" : "N")))));
        }

        XElement CancelamentoDSF(XElement d)
        {
            var pedidos = d.Descendants().Where(e => e.Name.LocalName == "NumeroNota" || e.Name.LocalName == "NumeroNFe").ToList();
            var notas = pedidos.Select(p => AcharNota(n => n.Numero == p.Value && !n.Cancelada && (V(p.Parent, "CodigoVerificacao") ?? n.Codigo) == n.Codigo)).ToList();
            string erro = pedidos.Count == 0 ? "NumeroNota ausente" : notas.Contains(null) ? "NFS-e nao encontrada, ja cancelada ou CodigoVerificacao diferente" : null;
            if (erro == null)
                notas.ForEach(n => n.Cancelada = true);
            return Dsf(d, erro, null, erro != null ? null : E("NotasCanceladas", notas.Select(n => E("Nota", E("NumeroNota", n.Numero), E("CodigoVerificacao", n.Codigo)))));
        }

        static XElement Dsf(XElement pedido, string erro, XElement informacoes, XElement conteudo)
        {
            string nome = pedido.Name.LocalName;
            return ComNamespace(E("Retorno" + nome.Substring(nome.StartsWith("Req") ? 3 : 6),
                E("Cabecalho", E("Sucesso", erro == null ? "true" : "false"), informacoes), E("Alertas"),
                E("Erros", erro != null ? E("Erro", E("Codigo", 1), E("Descricao", erro)) : null), conteudo), pedido.Name.Namespace);
        }

        // ---- Caxias do Sul: envioLote -> confirmaLote (cLote, sit, mot, dhRecbto); pedidoStatusLote -> resultadoLote ----

        XElement EnvioLoteCaxias(XElement d)
        {
            var rps = d.Descendants().Where(e => e.Name.LocalName == "NFS-e").ToList();
            bool aceito = V(d, "CNPJ") != null;
            var lote = aceito ? NovoLote(null, (rps.Count > 0 ? rps : new List<XElement> { d }).Select(r => new NotaNFSe { Rps = V(r, "nNFS-e") ?? V(r, "nRPS"), Serie = V(r, "serie") })) : null;
            return ComNamespace(E("confirmaLote", lote != null ? E("cLote", lote.Numero) : null, E("sit", aceito ? 100 : 217),
                E("mot", aceito ? "Lote recebido com sucesso" : "Rejeicao: CNPJ do prestador nao informado"), E("dhRecbto", DateTime.Now.ToString("s"))), d.Name.Namespace);
        }

        XElement StatusLoteCaxias(XElement d)
        {
            var lote = m_LotesNFSe.TryGetValue(V(d, "cLote") ?? "", out var l) ? l : null;
            return ComNamespace(E("resultadoLote", Eco(d, "cLote"), lote == null
                ? new object[] { E("NFSe", E("sit", 217), E("motivos", E("mot", "Lote nao encontrado"))) }
                : lote.Notas.Select(n => E("NFSe", E("sit", n.Cancelada ? 101 : 100), E("chvAcessoNFSe", ChaveNFSe(V(d, "CNPJ"), n)),
                    E("mot", n.Cancelada ? "NFS-e cancelada" : "NFS-e autorizada"))).ToArray()), d.Name.Namespace);
        }

        static string ChaveNFSe(string cnpj, NotaNFSe n) => "43" + DateTime.Now.ToString("yyMM") + (cnpj ?? "").PadLeft(14, '0') + "99" + n.Numero.PadLeft(9, '0') + (Convert.ToUInt32(n.Codigo, 16) % 100000000).ToString("D8");

        // ---- IPM: multipart file <nfse> -> <retorno> ----

        string RespostaIPM(string texto)
        {
            XElement d = null;
            try { d = XElement.Parse(texto); } catch (Exception) { }
            XElement retorno;
            lock (m_Trava)
            {
                if (d == null || d.Name.LocalName != "nfse" || V(Elemento(d, "prestador"), "cpfcnpj") == null)
                    retorno = E("retorno", E("mensagem", E("codigo", d == null ? "00002 - Arquivo XML invalido" : "00003 - Prestador nao informado (nfse/prestador/cpfcnpj)")));
                else
                {
                    var n = NovoLote(null, new[] { new NotaNFSe { Rps = V(d, "numero"), Serie = "1" } }).Notas[0];
                    retorno = E("retorno", E("mensagem", E("codigo", "00001 - Sucesso")), E("numero_nfse", n.Numero), E("serie_nfse", n.Serie),
                        E("data_nfse", DateTime.Now.ToString("dd/MM/yyyy")), E("hora_nfse", DateTime.Now.ToString("HH:mm:ss")),
                        E("link_nfse", Endereco + "nfse/" + n.Numero), E("cod_verificador_autenticidade", n.Codigo));
                }
            }
            return "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>" + retorno.ToString(SaveOptions.DisableFormatting);
        }

        // ---- the kept batches ----

        LoteNFSe NovoLote(string numero, IEnumerable<NotaNFSe> notas)
        {
            var lote = new LoteNFSe { Protocolo = (++m_Sequencia).ToString("D15"), Notas = notas.ToList() };
            lote.Numero = numero ?? lote.Protocolo;
            foreach (var n in lote.Notas)
            {
                n.Numero = (++m_NumeroNFSe).ToString();
                n.Codigo = BitConverter.ToString(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(lote.Protocolo + n.Rps))).Replace("-", "").Substring(0, 8);
                n.Data = DateTime.Now.ToString("s");
            }
            m_LotesNFSe[lote.Protocolo] = lote;
            return lote;
        }

        NotaNFSe AcharNota(Func<NotaNFSe, bool> condicao) => m_LotesNFSe.Values.SelectMany(l => l.Notas).FirstOrDefault(condicao);
    }
}

// Stand-in server (stubs/): the NF-e and CT-e replies, computed from the request. The server keeps
// what it authorized (NF-e, receipts, cancellations, events) for the later queries; each signed element
// received (NF-e, inutNFe, cancNFe, evento, eventoCTe) must verify as received, else 297.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ServidorWebService
{
    public partial class Servidor
    {
        const string VerAplic = "ServidorWebService_1.0";
        static readonly Dictionary<string, string> CodigosUF = "RO11 AC12 AM13 RR14 PA15 AP16 TO17 MA21 PI22 CE23 RN24 PB25 PE26 AL27 SE28 BA29 MG31 ES32 RJ33 SP35 PR41 SC42 RS43 MS50 MT51 GO52 DF53"
            .Split(' ').ToDictionary(s => s.Substring(0, 2), s => s.Substring(2));
        static readonly Dictionary<string, string> TiposEvento = new Dictionary<string, string>
        {
            ["110110"] = "Carta de Correcao", ["110111"] = "Cancelamento", ["210200"] = "Confirmacao da Operacao",
            ["210210"] = "Ciencia da Operacao", ["210220"] = "Desconhecimento da Operacao", ["210240"] = "Operacao nao Realizada",
        };

        long m_Sequencia;
        readonly Dictionary<string, List<XElement>> m_Lotes = new Dictionary<string, List<XElement>>();
        readonly Dictionary<string, XElement> m_Notas = new Dictionary<string, XElement>();
        readonly Dictionary<string, XElement> m_Protocolos = new Dictionary<string, XElement>();
        readonly HashSet<string> m_Canceladas = new HashSet<string>();
        readonly HashSet<string> m_Eventos = new HashSet<string>();

        /// <summary>The reply document to a request document, or null for a document this server does not know.</summary>
        XElement RespostaDocumento(XElement d, XElement cabecalho)
        {
            lock (m_Trava)
            {
                switch (d.Name.LocalName)
                {
                    case "consStatServ":
                    case "consStatServCte": return StatusServico(d, cabecalho);
                    case "enviNFe": return Autorizacao(d);
                    case "consReciNFe": return RetornoAutorizacao(d);
                    case "inutNFe": return Inutilizacao(d);
                    case "cancNFe": return Cancelamento(d);
                    case "envEvento": return Eventos(d);
                    case "eventoCTe": return Ret(d, InfoEvento(d, "chCTe", "CT-e"));
                    case "consSitNFe":
                    case "consSitCTe": return ConsultaSituacao(d);
                    case "ConsCad": return ConsultaCadastro(d);
                    case "distDFeInt": return Distribuicao(d);
                    case "consNFeDest": return ConsultaDestinadas(d);
                    case "downloadNFe": return Download(d);
                    default: return FormaDaCidade(RespostaNFSe(d));
                }
            }
        }

        XElement StatusServico(XElement d, XElement cabecalho)
        {
            var rejeicao = Rejeicao(d, "tpAmb", "xServ") ?? (V(d, "xServ") != "STATUS" ? (215, "Rejeicao: Falha no schema XML (xServ diferente de STATUS)") : ((int, string)?)null);
            var (cStat, xMotivo) = rejeicao ?? (107, "Servico em Operacao");
            // tMed is always 1 second here, not an average of the measured response times as the
            // SEFAZ reports it.
            return Ret(d, Amb(), Ver(), E("cStat", cStat), E("xMotivo", xMotivo), E("cUF", V(d, "cUF") ?? V(cabecalho, "cUF")),
                E("dhRecbto", Agora(d)), rejeicao == null ? E("tMed", 1) : null);
        }

        XElement Autorizacao(XElement d)
        {
            var notas = d.Elements().Where(e => e.Name.LocalName == "NFe").ToList();
            var rejeicao = Rejeicao(d, "idLote") ?? (notas.Count == 0 ? (215, "Rejeicao: Falha no schema XML (NFe ausente)") : ((int, string)?)null);
            bool sincrono = V(d, "indSinc") == "1", v2 = Versao(d).StartsWith("2");
            var (cStat, xMotivo) = rejeicao ?? (sincrono ? (104, "Lote processado") : (103, "Lote recebido com sucesso"));
            string cUF = V(d, "cUF") ?? "35";
            var protocolos = rejeicao == null ? notas.Select(n => ProtocoloNFe(n, Versao(d))).ToList() : null;
            string nRec = rejeicao == null && !sincrono ? Recibo(cUF) : null;
            if (nRec != null)
                m_Lotes[nRec] = protocolos;
            return Ret(d, Amb(), Ver(), E("cStat", cStat), E("xMotivo", xMotivo), E("cUF", cUF), v2 ? null : E("dhRecbto", Agora(d)),
                nRec != null ? E("infRec", E("nRec", nRec), v2 ? E("dhRecbto", Agora(d)) : null, E("tMed", 1)) : null, sincrono ? protocolos : null);
        }

        XElement ProtocoloNFe(XElement nfe, string versao)
        {
            string id = (string)Elemento(nfe, "infNFe")?.Attribute("Id") ?? "";
            string chave = id.StartsWith("NFe") ? id.Substring(3) : id;
            var rejeicao = !ChaveValida(chave) ? (502, "Rejeicao: Erro na Chave de Acesso - Campo Id nao corresponde a concatenacao dos campos correspondentes")
                : V(nfe, "tpAmb") != Ambiente.ToString() ? (252, "Rejeicao: Ambiente informado diverge do Ambiente de recebimento")
                : Elemento(nfe, "Signature") == null ? (225, "Rejeicao: Falha no Schema XML da NFe (Signature ausente)")
                : Assinatura(nfe) ?? (m_Protocolos.ContainsKey(chave) ? (204, "Rejeicao: Duplicidade de NF-e") : ((int, string)?)null);
            var protocolo = Protocolo("protNFe", "chNFe", chave, versao, V(nfe, "DigestValue"), rejeicao ?? (100, "Autorizado o uso da NF-e"));
            if (rejeicao == null)
            {
                m_Notas[chave] = nfe;
                m_Protocolos[chave] = protocolo;
            }
            return protocolo;
        }

        XElement Protocolo(string raiz, string campoChave, string chave, string versao, string digVal, (int cStat, string xMotivo) situacao)
        {
            string nProt = situacao.cStat == 100 ? NumeroProtocolo(chave.Substring(0, 2)) : null;
            return E(raiz, new XAttribute("versao", versao), E("infProt", nProt != null ? new XAttribute("Id", "ID" + nProt) : null, Amb(), Ver(),
                E(campoChave, chave), E("dhRecbto", Agora(versao)), nProt != null ? E("nProt", nProt) : null,
                nProt != null ? E("digVal", digVal ?? Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(chave)))) : null,
                E("cStat", situacao.cStat), E("xMotivo", situacao.xMotivo)));
        }

        XElement RetornoAutorizacao(XElement d)
        {
            List<XElement> protocolos = null;
            var rejeicao = Rejeicao(d, "tpAmb", "nRec") ?? (!m_Lotes.TryGetValue(V(d, "nRec"), out protocolos) ? (106, "Rejeicao: Lote nao localizado") : ((int, string)?)null);
            var (cStat, xMotivo) = rejeicao ?? (104, "Lote processado");
            string nRec = V(d, "nRec") ?? "";
            return Ret(d, Amb(), Ver(), E("nRec", nRec), E("cStat", cStat), E("xMotivo", xMotivo), E("cUF", nRec.Length >= 2 ? nRec.Substring(0, 2) : "35"),
                E("dhRecbto", Agora(d)), protocolos);
        }

        XElement Inutilizacao(XElement d)
        {
            var rejeicao = Rejeicao(d, "tpAmb", "xServ", "cUF", "ano", "CNPJ", "mod", "serie", "nNFIni", "nNFFin", "xJust") ?? Assinatura(d);
            var (cStat, xMotivo) = rejeicao ?? (102, "Inutilizacao de numero homologado");
            string nProt = rejeicao == null ? NumeroProtocolo(V(d, "cUF")) : null;
            return Ret(d, E("infInut", nProt != null ? new XAttribute("Id", "ID" + nProt) : null, Amb(), Ver(), E("cStat", cStat), E("xMotivo", xMotivo),
                Eco(d, "cUF", "ano", "CNPJ", "mod", "serie", "nNFIni", "nNFFin"), E("dhRecbto", Agora(d)), nProt != null ? E("nProt", nProt) : null));
        }

        XElement Cancelamento(XElement d)
        {
            string chave = V(d, "chNFe");
            var rejeicao = Rejeicao(d, "tpAmb", "xServ", "chNFe", "nProt", "xJust") ?? SituacaoChave(chave) ?? Assinatura(d)
                ?? (m_Canceladas.Contains(chave) ? (218, "Rejeicao: NF-e ja esta cancelada na base de dados da SEFAZ")
                : m_Protocolos.TryGetValue(chave, out var autorizacao) && V(autorizacao, "nProt") != V(d, "nProt") ? (222, "Rejeicao: Protocolo de Autorizacao de Uso difere do cadastrado")
                : ((int, string)?)null);
            var (cStat, xMotivo) = rejeicao ?? (101, "Cancelamento de NF-e homologado");
            string nProt = rejeicao == null ? NumeroProtocolo(chave.Substring(0, 2)) : null;
            if (rejeicao == null)
                m_Canceladas.Add(chave);
            return Ret(d, E("infCanc", nProt != null ? new XAttribute("Id", "ID" + nProt) : null, Amb(), Ver(), E("cStat", cStat), E("xMotivo", xMotivo),
                E("cUF", chave?.Length >= 2 ? chave.Substring(0, 2) : null), E("chNFe", chave), E("dhRecbto", Agora(d)), nProt != null ? E("nProt", nProt) : null));
        }

        XElement Eventos(XElement d)
        {
            var eventos = d.Elements().Where(e => e.Name.LocalName == "evento").ToList();
            var rejeicao = Rejeicao(d, "idLote") ?? (eventos.Count == 0 ? (215, "Rejeicao: Falha no schema XML (evento ausente)") : ((int, string)?)null);
            var (cStat, xMotivo) = rejeicao ?? (128, "Lote de Evento Processado");
            return Ret(d, Eco(d, "idLote"), Amb(), Ver(), E("cOrgao", V(d, "cOrgao")), E("cStat", cStat), E("xMotivo", xMotivo),
                rejeicao == null ? eventos.Select(e => E("retEvento", new XAttribute("versao", Versao(e)), InfoEvento(e, "chNFe", "NF-e"))) : null);
        }

        /// <summary>infEvento of one event (NF-e or CT-e). The event is registered for any valid key: the
        /// recipients' events are about NF-e issued elsewhere. A cancellation event cancels the document.</summary>
        XElement InfoEvento(XElement evento, string campoChave, string documento)
        {
            string chave = V(evento, campoChave), tpEvento = V(evento, "tpEvento") ?? "", nSeqEvento = V(evento, "nSeqEvento");
            var rejeicao = Rejeicao(evento, "cOrgao", "tpAmb", campoChave, "dhEvento", "tpEvento", "nSeqEvento", "detEvento") ?? SituacaoChave(chave) ?? Assinatura(evento)
                ?? (!TiposEvento.ContainsKey(tpEvento) ? (491, "Rejeicao: O tpEvento informado invalido")
                : !m_Eventos.Add(chave + tpEvento + nSeqEvento) ? (573, "Rejeicao: Duplicidade de Evento") : ((int, string)?)null);
            var (cStat, xMotivo) = rejeicao ?? (135, "Evento registrado e vinculado a " + documento);
            string nProt = rejeicao == null ? NumeroProtocolo(chave.Substring(0, 2)) : null;
            if (rejeicao == null && tpEvento == "110111")
                m_Canceladas.Add(chave);
            return E("infEvento", nProt != null ? new XAttribute("Id", "ID" + nProt) : null, Amb(), Ver(), Eco(evento, "cOrgao"), E("cStat", cStat),
                E("xMotivo", xMotivo), Eco(evento, campoChave, "tpEvento"), TiposEvento.TryGetValue(tpEvento, out var xEvento) ? E("xEvento", xEvento) : null,
                Eco(evento, "nSeqEvento"), E("dhRegEvento", Agora(evento)), nProt != null ? E("nProt", nProt) : null);
        }

        /// <summary>NF-e: known when this server authorized it. CT-e: this server receives none, so every
        /// valid key stands for a CT-e authorized elsewhere.</summary>
        XElement ConsultaSituacao(XElement d)
        {
            bool cte = d.Name.LocalName == "consSitCTe";
            string campo = cte ? "chCTe" : "chNFe", documento = cte ? "CT-e" : "NF-e", chave = V(d, campo);
            XElement protocolo = null;
            var rejeicao = Rejeicao(d, "tpAmb", "xServ", campo) ?? SituacaoChave(chave);
            if (rejeicao == null && !m_Protocolos.TryGetValue(chave, out protocolo) && cte)
                protocolo = m_Protocolos[chave] = Protocolo("protCTe", "chCTe", chave, Versao(d), null, (100, "Autorizado o uso do CT-e"));
            rejeicao = rejeicao ?? (protocolo == null ? (217, "Rejeicao: " + documento + " nao consta na base de dados da SEFAZ")
                : m_Canceladas.Contains(chave) ? (101, "Cancelamento de " + documento + " homologado") : ((int, string)?)null);
            var (cStat, xMotivo) = rejeicao ?? (100, cte ? "Autorizado o uso do CT-e" : "Autorizado o uso da NF-e");
            return Ret(d, Amb(), Ver(), E("cStat", cStat), E("xMotivo", xMotivo), E("cUF", chave?.Length >= 2 ? chave.Substring(0, 2) : null),
                cte ? null : E("dhRecbto", Agora(d)), cte ? null : E("chNFe", chave), protocolo);
        }

        XElement ConsultaCadastro(XElement d)
        {
            string campo = new[] { "CNPJ", "CPF", "IE" }.FirstOrDefault(c => !string.IsNullOrWhiteSpace(V(d, c)));
            var rejeicao = Rejeicao(d, "xServ", "UF") ?? (campo == null ? (215, "Rejeicao: Falha no schema XML (CNPJ, CPF ou IE ausente)") : ((int, string)?)null);
            // Any CNPJ, CPF or IE gets one made-up occurrence here: IE is ISENTO unless the IE was
            // asked, and the name is CONTRIBUINTE plus the value asked. The SEFAZ instead answers
            // from its taxpayer register and rejects a taxpayer it does not hold.
            var (cStat, xMotivo) = rejeicao ?? (111, "Consulta cadastro com uma ocorrencia");
            string uf = V(d, "UF") ?? "";
            return Ret(d, E("infCons", Ver(), E("cStat", cStat), E("xMotivo", xMotivo), E("UF", uf), campo != null ? Eco(d, campo) : null,
                E("dhCons", Agora(d)), E("cUF", CodigosUF.TryGetValue(uf, out var cUF) ? cUF : null),
                rejeicao == null ? E("infCad", E("IE", campo == "IE" ? V(d, "IE") : "ISENTO"), campo != "IE" ? Eco(d, campo) : null, E("UF", uf),
                    E("cSit", 1), E("indCredNFe", 1), E("indCredCTe", 4), E("xNome", "CONTRIBUINTE " + V(d, campo))) : null));
        }

        XElement Distribuicao(XElement d)
        {
            var rejeicao = Rejeicao(d, "tpAmb", "cUFAutor") ?? (V(d, "CNPJ") == null && V(d, "CPF") == null ? (215, "Rejeicao: Falha no schema XML (CNPJ ou CPF ausente)") : ((int, string)?)null);
            // This stub never returns documents. cStat is always 137, and ultNSU and maxNSU both
            // echo the request's NSU padded to 15 digits. The SEFAZ distribution answers 138 with
            // the documents whenever there are any.
            var (cStat, xMotivo) = rejeicao ?? (137, "Nenhum documento localizado");
            string nsu = (V(d, "ultNSU") ?? V(d, "NSU") ?? "0").PadLeft(15, '0');
            return Ret(d, Amb(), Ver(), E("cStat", cStat), E("xMotivo", xMotivo), E("dhResp", Agora(d)), E("ultNSU", nsu), E("maxNSU", nsu));
        }

        /// <summary>The NF-e authorized here whose recipient is the CNPJ asked for, after ultNSU (NSU = order of authorization).</summary>
        XElement ConsultaDestinadas(XElement d)
        {
            var rejeicao = Rejeicao(d, "tpAmb", "xServ", "CNPJ", "indNFe", "indEmi", "ultNSU");
            long.TryParse(V(d, "ultNSU"), out long ultimo);
            var documentos = m_Notas.Select((n, i) => new { Nota = n.Value, Chave = n.Key, NSU = i + 1L })
                .Where(x => x.NSU > ultimo && V(Elemento(x.Nota, "dest"), "CNPJ") == V(d, "CNPJ")).ToList();
            var (cStat, xMotivo) = rejeicao ?? (documentos.Count > 0 ? (138, "Documento localizado para o Destinatario") : (137, "Nenhum documento localizado para o Destinatario"));
            return Ret(d, Amb(), Ver(), E("cStat", cStat), E("xMotivo", xMotivo), E("dhResp", Agora(d)), E("indCont", 0),
                E("ultNSU", rejeicao == null && documentos.Count > 0 ? documentos.Last().NSU : ultimo),
                rejeicao == null ? documentos.Select(x => E("ret", E("resNFe", new XAttribute("NSU", x.NSU), E("chNFe", x.Chave),
                    E("CNPJ", V(Elemento(x.Nota, "emit"), "CNPJ")), E("xNome", V(Elemento(x.Nota, "emit"), "xNome")), E("dEmi", V(x.Nota, "dhEmi") ?? V(x.Nota, "dEmi")),
                    Eco(x.Nota, "tpNF", "vNF"), E("digVal", V(m_Protocolos[x.Chave], "digVal")), E("dhRecbto", V(m_Protocolos[x.Chave], "dhRecbto")),
                    E("cSitNFe", m_Canceladas.Contains(x.Chave) ? 3 : 1), E("cSitConf", 0)))) : null);
        }

        XElement Download(XElement d)
        {
            var rejeicao = Rejeicao(d, "tpAmb", "xServ", "CNPJ", "chNFe");
            var (cStat, xMotivo) = rejeicao ?? (139, "Pedido de Download processado");
            return Ret(d, Amb(), Ver(), E("cStat", cStat), E("xMotivo", xMotivo), E("dhResp", Agora(d)), rejeicao != null ? null
                : d.Descendants().Where(e => e.Name.LocalName == "chNFe").Select(c => m_Notas.TryGetValue(c.Value, out var nota)
                    ? E("retNFe", E("chNFe", c.Value), E("cStat", 140), E("xMotivo", "Download disponibilizado"),
                        E("procNFe", E("nfeProc", new XAttribute("versao", Versao(Elemento(nota, "infNFe"))), nota, m_Protocolos[c.Value])))
                    : E("retNFe", E("chNFe", c.Value), E("cStat", 217), E("xMotivo", "Rejeicao: NF-e nao consta na base de dados da SEFAZ"))));
        }

        // ---- helpers ----

        /// <summary>A rejection (cStat, xMotivo) for a request without versao or without a required key, or
        /// with another tpAmb than this server's; null when it passes.</summary>
        (int, string)? Rejeicao(XElement d, params string[] obrigatorios)
        {
            if (d.Attribute("versao") == null)
                return (239, "Rejeicao: Cabecalho - Versao do arquivo XML nao suportada");
            foreach (var campo in obrigatorios)
                if (string.IsNullOrWhiteSpace(V(d, campo)))
                    return (215, "Rejeicao: Falha no schema XML (" + campo + " ausente)");
            string tpAmb = V(d, "tpAmb");
            return tpAmb != null && tpAmb != Ambiente.ToString() ? (252, "Rejeicao: Ambiente informado diverge do Ambiente de recebimento") : ((int, string)?)null;
        }

        /// <summary>297 unless the element's Signature verifies (SignedXml, certificate from its KeyInfo) on the
        /// element as received, whitespace included; null when it does.</summary>
        static (int, string)? Assinatura(XElement assinado)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(assinado.ToString(SaveOptions.DisableFormatting));
            var assinatura = new SignedXml(doc);
            var elemento = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (elemento.Count == 1)
                assinatura.LoadXml((XmlElement)elemento[0]);
            return elemento.Count == 1 && assinatura.CheckSignature() ? null : ((int, string)?)(297, "Rejeição: Assinatura difere do calculado");
        }

        static (int, string)? SituacaoChave(string chave) => ChaveValida(chave) ? null : ((int, string)?)(236, "Rejeicao: Chave de Acesso com digito verificador invalido");

        static bool ChaveValida(string chave)
        {
            if (chave == null || chave.Length != 44 || !chave.All(char.IsDigit))
                return false;
            int soma = 0;
            for (int i = 42, peso = 2; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1)
                soma += (chave[i] - '0') * peso;
            int dv = 11 - soma % 11;
            return chave[43] - '0' == (dv >= 10 ? 0 : dv);
        }

        string NumeroProtocolo(string cUF) => "1" + cUF + DateTime.Now.ToString("yy") + (++m_Sequencia).ToString("D10");

        string Recibo(string cUF) => cUF + "1" + (++m_Sequencia).ToString("D12");

        /// <summary>The reply document: "ret" + the request's name, same versao and namespace.</summary>
        static XElement Ret(XElement pedido, params object[] conteudo)
        {
            string nome = pedido.Name.LocalName;
            var resposta = new XElement("ret" + char.ToUpper(nome[0]) + nome.Substring(1), new XAttribute("versao", Versao(pedido)), conteudo);
            return ComNamespace(resposta, pedido.Name.Namespace);
        }

        static XElement ComNamespace(XElement e, XNamespace ns)
        {
            foreach (var x in e.DescendantsAndSelf().Where(x => x.Name.Namespace == XNamespace.None))
                x.Name = ns + x.Name.LocalName;
            return e;
        }

        static XElement E(string nome, params object[] conteudo) => new XElement(nome, conteudo);

        XElement Amb() => E("tpAmb", Ambiente);

        static XElement Ver() => E("verAplic", VerAplic);

        static IEnumerable<XElement> Eco(XElement d, params string[] campos) =>
            campos.Where(c => V(d, c) != null).Select(c => E(c, V(d, c)));

        static string Versao(XElement d) => (string)d?.Attribute("versao") ?? "1.00";

        static string Agora(XElement d) => Agora(Versao(d));

        static string Agora(string versao) => DateTime.Now.ToString(versao.StartsWith("1") || versao.StartsWith("2") ? "yyyy-MM-ddTHH:mm:ss" : "yyyy-MM-ddTHH:mm:sszzz");

        static XElement Elemento(XElement e, string nome) => e?.DescendantsAndSelf().FirstOrDefault(x => x.Name.LocalName == nome);

        static string V(XElement e, string nome) => Elemento(e, nome)?.Value;
    }
}

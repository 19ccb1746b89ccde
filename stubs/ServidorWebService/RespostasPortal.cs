// Stand-in server (stubs/): the portal's storage and billing services (WCF, SOAP 1.2 with
// WS-Addressing). Storage answers 1 (Ok) for a known user (UsuariosPortal, --usuario-portal),
// 2 (LoginInvalido) for any other, 3 (XmlInvalido) for data that is not XML and 4 (JaRecebido) for data
// already received. Billing: NF-e emission is blocked (Bloqueado true) unless the caller's own code sets
// FaturamentoLiberado.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ServidorWebService
{
    public partial class Servidor
    {
        static readonly string[] NomesUsuario = { "username", "usuario", "login", "user" };
        static readonly string[] NomesSenha = { "password", "senha" };
        static readonly string[] NomesResultado = { "Erro", "Ok", "LoginInvalido", "XmlInvalido", "JaRecebido" };
        readonly HashSet<string> m_Guardados = new HashSet<string>();

        public Dictionary<string, string> UsuariosPortal { get; } = new Dictionary<string, string>();

        /// <summary>Billing check of GetStatusBloqueioNFe: false (the default) answers "Bloqueado".</summary>
        public bool FaturamentoLiberado { get; set; }

        XElement RespostaPortal(XElement operacao)
        {
            string nome = operacao.Name.LocalName, usuario = Parametro(operacao, NomesUsuario);
            bool conhecido = usuario != null && UsuariosPortal.TryGetValue(usuario, out var senha) && senha == Parametro(operacao, NomesSenha);
            object resultado, saida = null;
            lock (m_Trava)
            {
                switch (nome)
                {
                    case "GuardaNFe":
                    case "GuardaNFeCancelamento":
                    case "GuardaCancelamento":
                    case "GuardaEvento":
                    case "GuardaInutilizacao":
                        // The data parameter (the last one besides user and password) carries the XML text.
                        string dados = operacao.Elements().LastOrDefault(e => !NomesUsuario.Concat(NomesSenha).Contains(e.Name.LocalName.ToLower()))
                            ?.DescendantsAndSelf().LastOrDefault(e => !e.HasElements)?.Value;
                        resultado = !conhecido ? 2 : !EhXml(dados) ? 3 : !m_Guardados.Add(nome + dados) ? 4 : 1;
                        break;
                    case "ValidaLogin":
                        resultado = conhecido ? 1 : 2;
                        saida = E("Saida", E("Usuario", usuario));
                        break;
                    case "RelatorioAuditoriaNFe":
                    case "RelatorioAuditoriaNFePart":
                        resultado = conhecido ? 1 : 2;
                        break;
                    case "GuardaUtilizacaoNFe":
                        resultado = 1;
                        break;
                    case "GetStatusBloqueioNFe":
                        resultado = new[] { E("Bloqueado", FaturamentoLiberado ? "false" : "true"), E("Mensagem", FaturamentoLiberado ? "Liberado" : "Bloqueado") };
                        break;
                    default:
                        return null;
                }
            }
            // The result codes go by their enum member names, as a WCF service serializes an enum.
            return ComNamespace(E(nome + "Response", E(nome + "Result", resultado is int i ? NomesResultado[i] : resultado), saida), operacao.Name.Namespace);
        }

        static string Parametro(XElement operacao, string[] nomes) =>
            operacao.Descendants().FirstOrDefault(e => nomes.Contains(e.Name.LocalName.ToLower()))?.Value;

        static bool EhXml(string texto)
        {
            try { XElement.Parse(texto ?? ""); return true; }
            catch (Exception) { return false; }
        }
    }
}

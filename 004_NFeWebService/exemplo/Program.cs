/*
 * Dispatches a command-line command to one of the library's jobs. Main first saves the
 * process-wide ServicePointManager values and the default proxy in CVariaveisPublicasOriginais. It
 * then allocates a zeroed connection record in unmanaged memory, fills in its schema and temporary
 * paths, and passes it to the jobs that need it; the record is freed when Main returns. Any
 * exception from a job is printed and gives exit code 1, wrong usage gives 2 and success 0.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace NFLNFe.Exemplo
{
    /// <summary>
    /// Plays the desktop host of the library: saves the process-wide network settings at start-up (as the
    /// library's start-up does), fills the connection record that the host hands in, and calls one job.
    /// </summary>
    internal static unsafe class Program
    {
        private static int Main(string[] args)
        {
            // Saved before any job runs, so these are the values the process started with.
            RENLELIO.CVariaveisPublicasOriginais.RemoteCertificateValidationCallback = System.Net.ServicePointManager.ServerCertificateValidationCallback;
            RENLELIO.CVariaveisPublicasOriginais.Expect100Continue = System.Net.ServicePointManager.Expect100Continue;
            RENLELIO.CVariaveisPublicasOriginais.MaxServicePointIdleTime = System.Net.ServicePointManager.MaxServicePointIdleTime;
            RENLELIO.CVariaveisPublicasOriginais.MaxServicePoints = System.Net.ServicePointManager.MaxServicePoints;
            RENLELIO.CVariaveisPublicasOriginais.DefaultWebProxy = System.Net.WebRequest.DefaultWebProxy;

            // The record lives until Main returns; Monitores.Monitor writes further paths into it.
            var conexao = (CConexaoWebServiceNFeBase*)Marshal.AllocHGlobal(sizeof(CConexaoWebServiceNFeBase));
            try
            {
                *conexao = default(CConexaoWebServiceNFeBase);
                // Schemas are looked up in an Esquemas folder next to the executable, not in the
                // working directory.
                Module1.CopiarTexto(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Esquemas"), conexao->m_szPathMsg, 300);
                Module1.CopiarTexto(Path.GetTempPath(), conexao->m_szPathTemp, 300);
                // Each when clause checks the argument count, and a case that doesn't match falls
                // through to the usage text. sefaz, monitor and portal receive the full argument
                // array and check it themselves.
                switch (args.Length > 0 ? args[0] : "")
                {
                    case "validar" when args.Length == 2:
                        return Validar(conexao, args[1]);
                    case "assinar" when args.Length == 5:
                        return Assinar(conexao, args[1], args[2], args[3], args[4]);
                    case "montar" when args.Length >= 4:
                        // With five arguments the optional parameter is args[3]; the output file
                        // is always the last argument.
                        return Montar(args[1], args[2], args.Length == 5 ? args[3] : null, args[args.Length - 1]);
                    case "sefaz":
                        return WebServices.Executar(conexao, args);
                    case "monitor":
                        return Monitores.Monitor(conexao, args);
                    case "portal":
                        return Monitores.Portal(args);
                    case "email" when args.Length >= 4:
                        return Email(args[1], args[2], args[3], args.Length == 5 ? args[4] : null);
                    case "nfse" when args.Length >= 7:
                        // The municipality code is optional and defaults to 0.
                        return NFSe.Executar(args[1], args[2], args[3], args[4], args[5], args[6], args.Length == 8 ? int.Parse(args[7]) : 0);
                }
                Console.Error.WriteLine("uso: validar <xml>\n     assinar <xml> <pfx> <senha> <saída.xml>\n     montar <log RVINFe.xml> nfeProc|procEventoNFe|procCancNFe|procInutNFe|retConsSitNFe [tpEvento|cStat] <saída.xml>\n     email <NFS-e.xml> <modelo.eml> <pasta temporária> [namespace]\n     nfse <família> <endereço> <RPS.xml> <pfx> <senha> <pasta> [código IBGE]");
                return 2;
            }
            catch (Exception ex)
            {
                // Parse, file and library errors from every job end up here with exit code 1.
                Console.Error.WriteLine("erro: " + ex.Message);
                return 1;
            }
            finally
            {
                Marshal.FreeHGlobal((IntPtr)conexao);
            }
        }

        private static XmlDocument Ler(string arquivo)
        {
            // PreserveWhitespace keeps the text exactly as it is on disk, which signing and
            // signature checks depend on.
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(arquivo);
            return doc;
        }

        private static int Validar(CConexaoWebServiceNFeBase* conexao, string arquivo)
        {
            // Prints "válido" or the library's error text, with exit code 1 when the document is
            // not valid.
            bool bValido = Module1.ValidarXML(conexao, Ler(arquivo).DocumentElement, out string sErros);
            Console.WriteLine(bValido ? "válido" : sErros);
            return bValido ? 0 : 1;
        }

        private static int Assinar(CConexaoWebServiceNFeBase* conexao, string arquivo, string pfx, string senha, string saida)
        {
            XmlDocument doc = Ler(arquivo);
            // MachineKeySet puts the private key in the machine key store rather than the user
            // profile.
            var certificado = new X509Certificate2(File.ReadAllBytes(pfx), senha, X509KeyStorageFlags.MachineKeySet);
            Module1.AssinarDocumento(conexao, doc, certificado);
            // Saved before the check, so the output file exists even when the check reports false.
            doc.Save(saida);
            var assinatura = new SignedXml(doc);
            // Reads back the first XML-DSig Signature element and verifies it against the signing
            // certificate alone (verifySignatureOnly = true), without building a chain.
            assinatura.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            Console.WriteLine("assinado por " + certificado.Subject + "; assinatura confere: " + assinatura.CheckSignature(certificado, true));
            return 0;
        }

        /// <summary>The host hands the library a temporary copy of the NFS-e, which the library deletes.</summary>
        private static int Email(string arquivoNFSe, string modelo, string pastaTemp, string sNamespace)
        {
            // Overwrites any older copy with the same name; the original file is left as it was.
            string copia = Path.Combine(pastaTemp, Path.GetFileName(arquivoNFSe));
            File.Copy(arquivoNFSe, copia, true);
            Console.WriteLine(new CInterpretaEmail(sNamespace, pastaTemp).InterpretaEmail(copia, modelo));
            return 0;
        }

        /// <summary>
        /// Builds one processed document from an RVINFe log and saves it. parametro defaults to
        /// "110110" for procEventoNFe and "100" for retConsSitNFe, and the other kinds ignore it;
        /// an unknown kind throws and becomes exit code 1 in Main.
        /// </summary>
        private static int Montar(string arquivoLog, string documento, string parametro, string saida)
        {
            var rvi = new WKRVINFeDocument(Ler(arquivoLog));
            XmlDocument resultado;
            switch (documento)
            {
                case "nfeProc": resultado = rvi.Monta_procNFe(); break;
                case "procEventoNFe": resultado = rvi.Monta_eventoProc(Convert.ToInt32(parametro ?? "110110")); break;
                case "procCancNFe": resultado = rvi.Monta_procNFeCanc(); break;
                case "procInutNFe": resultado = rvi.Monta_procInutNFe(); break;
                case "retConsSitNFe": resultado = rvi.Monta_retConsSitNFe(parametro ?? "100"); break;
                default: throw new ArgumentException("documento desconhecido: " + documento);
            }
            resultado.Save(saida);
            // Prints the root element name of the document that was written.
            Console.WriteLine(resultado.DocumentElement.Name + " gravado em " + saida);
            return 0;
        }
    }
}

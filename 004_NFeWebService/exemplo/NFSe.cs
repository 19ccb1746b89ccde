/*
 * Runs the NFS-e steps for one provider family against a copy of the RPS file. Executar creates
 * the service and a zeroed status record and has the library write a control file beside the copy.
 * It then processes that control file up to Passos times, stopping at the first error or when a
 * step leaves the file unchanged. Afterwards it prints the control file and each filled error slot
 * of the status record, then runs three queries, each wrapped by Tentar so that one failure does
 * not stop the rest; finally releases the status record and the service.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace NFLNFe.Exemplo
{
    /// <summary>
    /// The host's NFS-e jobs for one provider family: hands the RPS file to the connection (control file),
    /// moves the control file step by step (send, query) as the host's monitor does, then asks the batch's
    /// situation, the NFS-e by RPS and the cancellation, printing each reply and the status record's errors.
    /// </summary>
    internal static unsafe class NFSe
    {
        /// <summary>
        /// Upper bound on control-file steps, so a file that keeps changing cannot keep the loop
        /// running forever.
        /// </summary>
        private const int Passos = 4;

        internal static int Executar(string familia, string endereco, string arquivoRps, string pfx, string senha, string pasta, int iCodigoMunicipio)
        {
            var certificado = new X509Certificate2(File.ReadAllBytes(pfx), senha, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
            Directory.CreateDirectory(pasta);
            // The timestamp keeps runs apart. The control file has the same path with RPS replaced
            // by CONTROL, so fam_RPS_<timestamp>.xml becomes fam_CONTROL_<timestamp>.xml.
            string rps = Path.Combine(pasta, familia + "_RPS_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml");
            File.Copy(arquivoRps, rps, true);
            string controle = rps.Replace("RPS", "CONTROL");
            void* c = ServicoNFSe.Criar(familia, endereco, certificado, iCodigoMunicipio);
            var status = (tagREG_STATUS_NFSE_NFPS*)Marshal.AllocHGlobal(sizeof(tagREG_STATUS_NFSE_NFPS));
            try
            {
                *status = default(tagREG_STATUS_NFSE_NFPS);
                PassosNFSe.CriarArquivoControle(c, rps);
                Console.WriteLine("arquivo de controle: " + controle);
                for (int i = 1; i <= Passos; i++)
                {
                    // The text from before the step is kept to detect a step that changed nothing.
                    string antes = File.ReadAllText(controle);
                    int r = Tentar("passo " + i, () => PassosNFSe.ProcessarArquivoControle(c, controle, status).ToString());
                    if (r != 0 || File.ReadAllText(controle) == antes)
                        break;
                }
                Console.WriteLine(File.ReadAllText(controle));
                for (int i = 0; i < 10; i++)
                {
                    // Reads 10 slots spaced 0x138 bytes apart, starting at 0x260, and prints a
                    // second string from 6 bytes further on; slot 2 is read at 0x260 + 2 * 0x138 =
                    // 0x4D0. Slots with an empty first string are skipped.
                    string codigo = new string((sbyte*)status + 0x260 + i * 0x138);
                    if (codigo.Length > 0)
                        Console.WriteLine("registro de status, erro {0}: {1} - {2}", i, codigo, new string((sbyte*)status + 0x266 + i * 0x138));
                }
                // The queries run even when processing stopped early, and each reports its own
                // error.
                Tentar("situação do lote", () => PassosNFSe.ConsultarSituacao(c, controle));
                Tentar("NFS-e por RPS", () => PassosNFSe.ConsultarPorRps(c, controle));
                Tentar("cancelamento", () => PassosNFSe.Cancelar(c, controle));
                return 0;
            }
            finally
            {
                Marshal.FreeHGlobal((IntPtr)status);
                ServicoNFSe.Liberar(c);
            }
        }

        /// <summary>
        /// Prints the job's result or its exception message and returns 0 or 1; the step loop stops
        /// on 1.
        /// </summary>
        private static int Tentar(string job, Func<string> chamada)
        {
            try
            {
                Console.WriteLine(job + ": " + chamada());
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(job + ": erro: " + ex.Message);
                return 1;
            }
        }
    }
}

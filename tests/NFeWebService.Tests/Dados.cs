/*
 * Gives tests paths into the repository's sample data and certificates, a fresh temporary folder,
 * and an unmanaged, zeroed connection record whose schema path points at the sample schemas.
 * Dispose frees the record and deletes the folder, so neither may be used afterwards.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace NFeWebService.Tests
{
    /// <summary>The example's data files and schemas, a temporary folder and the host's connection record.</summary>
    internal sealed unsafe class Dados : IDisposable
    {
        public static readonly string Raiz = AcharRaiz();
        public readonly string Pasta = Path.Combine(Path.GetTempPath(), "nfe-testes-" + Guid.NewGuid().ToString("N"));
        public readonly CConexaoWebServiceNFeBase* Conexao;

        public Dados()
        {
            Directory.CreateDirectory(Pasta);
            Conexao = (CConexaoWebServiceNFeBase*)Marshal.AllocHGlobal(sizeof(CConexaoWebServiceNFeBase));
            *Conexao = default(CConexaoWebServiceNFeBase);
            // Only the schema folder path is written into the zeroed record, and every other field
            // stays zero.
            Module1.CopiarTexto(Path.Combine(Raiz, "004_NFeWebService", "Esquemas"), Conexao->m_szPathMsg, 300);
        }

        public static string Arquivo(string nome) => Path.Combine(Raiz, "004_NFeWebService", "exemplo", "dados", nome);
        public static string Certificado(string nome) => Path.Combine(Raiz, "stubs", "certificados", nome);

        public static XmlDocument Ler(string nome, Func<string, string> mudar = null)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            string texto = File.ReadAllText(Arquivo(nome));
            // mudar edits the raw text before parsing, so a test can change the sample without
            // touching the file.
            doc.LoadXml(mudar == null ? texto : mudar(texto));
            return doc;
        }

        private static string AcharRaiz()
        {
            string pasta = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(pasta, "Radar.slnx")))
                pasta = Path.GetDirectoryName(pasta.TrimEnd(Path.DirectorySeparatorChar));
            return pasta;
        }

        public void Dispose()
        {
            Marshal.FreeHGlobal((IntPtr)Conexao);
            Directory.Delete(Pasta, true);
        }
    }
}

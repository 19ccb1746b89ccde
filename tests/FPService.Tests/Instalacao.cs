/*
 * Builds, per test, a throwaway installation that the service reads through the registry. The
 * registry value points at a fresh directory, the company files are written there as XML through
 * ArquivoXmlHelper, and the mail account targets the SMTP sink. The root folder and the redirected
 * registry and event log are static, so every instance in a run shares them. Diretorio, Smtp and
 * the company files belong to one instance and are released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ELDETEC;
using ELDETEC.Helpers;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FPService.Tests
{
    /// <summary>
    /// A temporary installation with company EMP1 (Folha), its registry key, an SMTP sink as the
    /// account's server, and today fixed at 25/05/2030.
    /// </summary>
    public sealed class Instalacao : IDisposable
    {
        /// <summary>
        /// One root per test run. Each Instalacao puts its own directory under it, and Dispose
        /// removes only that directory, so the root and the event log remain.
        /// </summary>
        private static readonly string raiz = Path.Combine(Path.GetTempPath(), "fpservice-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Points Mono's registry and event log at folders under raiz. Doing it in the static
        /// constructor makes it happen before the first instance writes its registry key.
        /// </summary>
        static Instalacao()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(raiz, "registro"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(raiz, "eventlog"));
        }

        public static readonly DateTime Hoje = new DateTime(2030, 5, 25);

        public readonly string Diretorio = Path.Combine(raiz, Guid.NewGuid().ToString("N"));
        public readonly AbreEmpresaResult Empresa = new AbreEmpresaResult("EMP1", ushort.MaxValue, false);
        public readonly SmtpSink Smtp = new SmtpSink();

        public Instalacao()
        {
            // Every instance rewrites this same registry value, and DateTimeHelper.Today is
            // static. Both are why the assembly disables parallel tests.
            using (var chave = Registry.LocalMachine.CreateSubKey(RadarInstalacao.ChaveRegistro))
                chave.SetValue("Path", Diretorio);

            DateTimeHelper.Today = Hoje;
            Grava("Modulos.xml", new List<Modulo> { Modulo.Folha });
            Grava("Cargo.xml", new List<Cargo> { new Cargo { Id = 1, Descricao = "Analista" } });
            ArquivoXmlHelper.Grava(Path.Combine(Diretorio, "InformacaoContaEMail.xml"), new InformacaoContaEMail
            {
                EmailAddress = "radar@localhost",
                ConfiguracaoSMTP = new ConfiguracaoSMTP { Host = "127.0.0.1", Port = Smtp.Port }
            });
        }

        public void Grava<T>(string arquivo, T dados)
        {
            ArquivoXmlHelper.Grava(Empresa.GetArquivo(arquivo), dados);
        }

        public void Contatos(params ComunicacaoVencimento[] contatos)
        {
            Grava("ComunicacaoVencimento.xml", new List<ComunicacaoVencimento>(contatos));
        }

        public static ComunicacaoVencimento Contato(string email, TipoVencimento tipo, int dias = 30)
        {
            return new ComunicacaoVencimento { Email = email, TipoVencimento = tipo, DiasAntecedencia = dias };
        }

        /// <summary>
        /// An employee whose ASO certificate is due <paramref name="dias"/> days from today.
        /// </summary>
        public static Funcionario Funcionario(uint id, string nome, string email, int dias = 5)
        {
            var funcionario = new Funcionario { Id = id, Nome = nome, Email = email, IdCargo = 1, DataAdmissao = Hoje.AddYears(-1) };
            // With the default of 5, the exam was done on 30/05/2029 and is valid until
            // 30/05/2030.
            funcionario.ExamesASO.Add(new ExameASO { DataRealizada = Hoje.AddDays(dias).AddYears(-1), Tipo = "Periódico", Validade = Hoje.AddDays(dias) });
            return funcionario;
        }

        public List<AvisoVencimento> Avisos()
        {
            return ArquivoXmlHelper.LeLista<AvisoVencimento>(Empresa.GetArquivo("AvisoVencimento.xml"));
        }

        /// <summary>
        /// Concatenates every .log file under the shared event log folder; an absent folder gives
        /// an empty string. Because that folder outlives each instance, text from earlier tests in
        /// the run is included too.
        /// </summary>
        public string EventLog()
        {
            var diretorio = Path.Combine(raiz, "eventlog");
            var texto = "";
            if (Directory.Exists(diretorio))
                foreach (var arquivo in Directory.GetFiles(diretorio, "*.log", SearchOption.AllDirectories))
                    texto += File.ReadAllText(arquivo);
            return texto;
        }

        public void Dispose()
        {
            Smtp.Dispose();
            // Returns the clock to the real date before deleting this instance's directory.
            DateTimeHelper.Today = DateTime.Today;
            Directory.Delete(Diretorio, true);
        }
    }
}

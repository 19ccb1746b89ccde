/*
 * Sets up a throwaway installation for UI tests and opens the main form on it: a temporary folder
 * registered under the program's registry key, a company with one module, a classification mask,
 * two groups and two service providers, all written before the form exists so that it loads them.
 * Tests reach the form through reflection, with C for private fields and Chama for private
 * handlers chosen by argument types, while Digita and Escolhe build on both to imitate typing and
 * choosing. Grava returns the editor's messages, LeGravado reads what was stored, and Dispose
 * closes the form and deletes the folder, so each test needs its own instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ELDETEC.Helpers;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Folha.Windows;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Windows;
using ELDETEC.Windows.Forms;
using Microsoft.Win32;
using Xunit;


namespace FPTerc.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time. Every instance points the same
    /// registry folder's Path value at its own data folder, so two tests running together would
    /// overwrite each other's value.
    /// </summary>
    [CollectionDefinition("Tela")]
    public class TelaCollection
    {
    }

    /// <summary>
    /// O cadastro como o Program o abre, numa instalação temporária com a empresa TESTE (máscara "9.99.999",
    /// código próprio): grupos 1 e 1.01, prestadores 3 (1.01.001, ACME Ltda) e 4 (1.01.002).
    /// </summary>
    sealed class Tela : IDisposable
    {
        public const string Cnpj = "11222333000181";
        public const string Cpf = "12345678909";

        public readonly MainForm Form;
        /// <summary>
        /// A new folder per instance, so one test's stored records never reach another.
        /// </summary>
        private readonly string raiz = Path.Combine(Path.GetTempPath(), "fpterc-" + Guid.NewGuid().ToString("N"));

        public Tela()
        {
            // Under Mono this variable points Registry.LocalMachine at a plain folder, so it is
            // set before the registry is touched below.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "fpterc-registro"));
            using (var chave = Registry.LocalMachine.CreateSubKey(RadarInstalacao.ChaveRegistro))
                chave.SetValue("Path", raiz);

            var empresa = new AbreEmpresaResult("TESTE", ushort.MaxValue, false);
            ArquivoXmlHelper.Grava(empresa.GetArquivo("Modulos.xml"), new List<Modulo> { Modulo.Folha });
            var biz = new TerceiroBiz(empresa);
            biz.GravaFormasAcesso(new FormasAcessoTerceiro { MascaraClassificacao = "9.99.999", UtilizaCodigoProprio = true });
            foreach (TerceiroBase terceiro in new TerceiroBase[] {
                new TerceiroGrupo { Id = 1, Classificacao = "1", Nome = "Prestadores" },
                new TerceiroGrupo { Id = 2, Classificacao = "1.01", Nome = "Serviços" },
                new PrestadorServico { Id = 3, Classificacao = "1.01.001", Nome = "ACME Ltda", TipoInscricao = TipoInscricao.Cnpj, NumeroInscricao = Cnpj },
                new PrestadorServico { Id = 4, Classificacao = "1.01.002", Nome = "Beta", TipoInscricao = TipoInscricao.Cpf, NumeroInscricao = Cpf } })
            {
                // A foreach variable can't be passed by ref, so each record is copied to a local
                // before Grava gets it.
                var t = terceiro;
                biz.Grava(ref t);
            }

            // Opens the company that Program.EscolheEmpresa picks for an empty argument list, so
            // the form starts on the data written above.
            RadarInstance.AbreEmpresa(Program.EscolheEmpresa(new string[0]));
            Form = new MainForm();
            Form.Show();
        }

        /// <summary>
        /// GetField returns null for an unknown name, and then the call throws; a wrong T throws
        /// InvalidCastException.
        /// </summary>
        public T C<T>(string nome)
        {
            return (T)typeof(MainForm).GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public TerceiroEditor Editor { get { return C<TerceiroEditor>("editor"); } }

        /// <summary>
        /// Finds the one private MainForm method with this name whose parameters, in order, accept
        /// the arguments' runtime types, and Single throws when none or several match. Each
        /// argument must be non-null because its GetType is read. For example, a Control and a
        /// CancelEventArgs match a handler declared with object and CancelEventArgs.
        /// </summary>
        public object Chama(string metodo, params object[] argumentos)
        {
            var m = typeof(MainForm).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                .Single(x => x.Name == metodo && x.GetParameters().Length == argumentos.Length
                    && x.GetParameters().Select(p => p.ParameterType).SequenceEqual(argumentos.Select(a => a.GetType()), new Atribuivel()));
            return m.Invoke(Form, argumentos);
        }

        /// <summary>
        /// Digita o texto e sai do campo: os tratadores Validating/Validated do campo, se houver.
        /// </summary>
        public void Digita(string campo, string texto)
        {
            C<Control>(campo).Text = texto;
            // Setting Text alone runs none of the field's event handlers, so any handler named
            // after the field plus "_Validating" or "_Validated" is called directly, Validating
            // first. The fresh CancelEventArgs is passed, but its Cancel value is not read
            // afterwards.
            foreach (var m in new[] { campo + "_Validating", campo + "_Validated" })
            {
                if (typeof(MainForm).GetMethod(m, BindingFlags.NonPublic | BindingFlags.Instance) != null)
                    Chama(m, C<Control>(campo), m.EndsWith("ing") ? (EventArgs)new CancelEventArgs() : EventArgs.Empty);
            }
        }

        /// <summary>
        /// Escolhe um valor no combo como o usuário (SelectionChangeCommitted).
        /// </summary>
        public void Escolhe(string combo, object valor)
        {
            var c = C<EnumComboBox>(combo);
            // Assigning the value from code doesn't raise SelectionChangeCommitted, so the
            // protected ComboBox method that raises it is invoked on the same combo.
            c.SelectedEnumValue = valor;
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Preenche um terceiro novo do tipo, código 40, que passa em todos os validadores.
        /// </summary>
        public void PreencheTerceiro(TipoTerceiro tipo)
        {
            C<RadioButton>("terceiroRadioButton").Checked = true;
            Escolhe("caracteristicaComboBox", tipo);
            Digita("novoCodigoTextBox", "40");
            Digita("classificacaoTextBox", "1.1.40");
            Digita("nomeTextBox", "Novo " + tipo);
            var tipoInscricao = C<TipoInscricaoComboBox>("tipoInscricaoComboBox");
            // If the chosen characteristic left no inscription type, CNPJ is selected. The number
            // typed next then matches whichever type is selected.
            if (tipoInscricao.TipoInscricaoSelecionada == TipoInscricao.Nenhum)
                tipoInscricao.TipoInscricaoSelecionada = TipoInscricao.Cnpj;
            Digita("inscricaoMascaraTextBox", tipoInscricao.TipoInscricaoSelecionada == TipoInscricao.Cpf ? Cpf : Cnpj);
            C<EnumComboBox>("tipoLogradouroComboBox").SelectedEnumValue = TipoLogradouro.Rua;
            Digita("enderecoTextBox", "das Flores, 10");
            Digita("fpasTextBox", "604");
            Digita("pagamentoTextBox", "2100");
            // Only an individual contributor gets the extra fields, each filled with "1", plus a
            // birth date.
            if (tipo == TipoTerceiro.ContribuinteIndividual)
            {
                Escolhe("tipoContribuinteComboBox", TipoContribuinteIndividual.Autonomo);
                foreach (var campo in new[] { "cargoTextBox", "categoriaSEFIPTextBox", "ocorrenciaTextBox", "rgTextBox", "transportadorTextBox" })
                    Digita(campo, "1");
                Digita("nascimentoDateTextBox", "12/04/1980");
            }
        }

        /// <summary>
        /// Gravar: as mensagens dos validadores (vazio quando gravou).
        /// </summary>
        public List<string> Grava()
        {
            // A true result from the editor gives an empty list. Otherwise its messages are copied
            // into a new list, which later saves leave unchanged.
            return Editor.Grava() ? new List<string>() : Editor.Erros.ToList();
        }

        public TerceiroBase LeGravado(ushort id)
        {
            // Reads through a new business object on the open company, so a test sees what was
            // stored rather than what the form shows.
            return new TerceiroBiz(RadarInstance.EmpresaAtual).Le(id);
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            Directory.Delete(raiz, true);
        }

        /// <summary>
        /// Used by Chama's SequenceEqual, which calls Equals with the parameter type from the first
        /// sequence and the argument type from the second, so the order matters: object accepts
        /// Control, but not the reverse. SequenceEqual never consults GetHashCode.
        /// </summary>
        class Atribuivel : IEqualityComparer<Type>
        {
            public bool Equals(Type parametro, Type argumento) { return parametro.IsAssignableFrom(argumento); }
            public int GetHashCode(Type t) { return 0; }
        }
    }
}

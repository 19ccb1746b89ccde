/*
 * Binds form controls to record properties by name, then creates, shows and saves records of
 * RegistroType through TerceiroBiz. The pairs given to SetCampo are used in three places:
 * OnInclusao clears each bound control, EditaRegistros writes a record's property values into
 * them, and Grava reads them back into the record it saves. Grava first runs the active control's
 * validation and the enabled validators. If any fail, it leaves the messages in Erros and stops.
 * Otherwise it saves the record, refreshes DataSource, raises RegistrosGravados and starts a new
 * inclusion. RegistroType and TerceiroBiz must be set before OnInclusao or Grava is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ELDETEC.Objetos;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Windows;
using ELDETEC.Windows.Forms;
using ELDETEC.Windows.Forms.Validators;

namespace ELDETEC.Radar.Folha.Windows
{
    /// <summary>
    /// O editor de registros do cadastro de terceiros: liga os controles do formulário às propriedades do
    /// registro (SetCampo), inclui, mostra e grava registros pelo TerceiroBiz, conferindo os validadores.
    /// </summary>
    public class TerceiroEditor : Component
    {
        /// <summary>
        /// Both Escreve and Le convert with this culture, so a value round-trips with a comma for
        /// decimals: 1234.5 is shown as "1234,5", and "1234,5" is read back as 1234.5.
        /// </summary>
        private static readonly CultureInfo ptBR = new CultureInfo("pt-BR");

        private readonly Form form;
        /// <summary>
        /// Kept in the order of the SetCampo calls. Each property name is looked up by reflection
        /// at every use, so a name that matches no property is shown blank and is skipped when
        /// saving.
        /// </summary>
        private readonly List<KeyValuePair<Control, string>> campos = new List<KeyValuePair<Control, string>>();

        public TerceiroEditor(Form form)
        {
            this.form = form;
            Validadores = new List<Validator>();
            Erros = new List<string>();
        }

        public Type RegistroType { get; set; }

        public bool EmInclusao { get; private set; }

        public object RegistroAtual { get; private set; }

        public object DataSource { get; set; }

        public TerceiroBiz TerceiroBiz { get; set; }

        public List<Validator> Validadores { get; private set; }

        /// <summary>
        /// As mensagens da última gravação recusada.
        /// </summary>
        public List<string> Erros { get; private set; }

        public event EventHandler<RegistroEventArgs> Incluindo;

        /// <summary>
        /// Antes de os controles receberem os valores do registro.
        /// </summary>
        public event EventHandler<RegistroEventArgs> RegistroExibindo;

        public event EventHandler<RegistroEventArgs> RegistrosGravados;

        public void SetCampo(Control controle, string propriedade)
        {
            campos.Add(new KeyValuePair<Control, string>(controle, propriedade));
        }

        public void OnInclusao()
        {
            EmInclusao = true;
            // Needs a public parameterless constructor on RegistroType.
            RegistroAtual = Activator.CreateInstance(RegistroType);
            // Escreve with null clears each kind of control: empty text, DateTime.MinValue for a
            // date, 0 (blank) for an account, unchecked for a radio button.
            foreach (var campo in campos)
                Escreve(campo.Key, null);
            if (Incluindo != null)
                Incluindo(this, new RegistroEventArgs(RegistroAtual));
        }

        public void EditaRegistros(RegistroCollection registros, bool exibe)
        {
            EditaRegistros(registros.Select(r => r.Objeto).ToArray(), exibe);
        }

        public void EditaRegistros(object registro)
        {
            EditaRegistros(new[] { registro }, true);
        }

        public void EditaRegistros(object[] registros, bool exibe)
        {
            // An empty selection switches the editor to inclusion of a new record instead of
            // showing one.
            if (registros.Length == 0)
            {
                OnInclusao();
                return;
            }
            EmInclusao = false;
            // Only the first record is shown and kept as the current one.
            RegistroAtual = registros[0];
            if (RegistroExibindo != null)
                RegistroExibindo(this, new RegistroEventArgs(RegistroAtual));
            foreach (var campo in campos)
            {
                // The lookup uses the record's own runtime type. A property it lacks leaves the
                // control cleared.
                PropertyInfo propriedade = RegistroAtual.GetType().GetProperty(campo.Value);
                Escreve(campo.Key, propriedade == null ? null : propriedade.GetValue(RegistroAtual, null));
            }
        }

        /// <summary>
        /// Confere os validadores ligados (de controles no formulário) e grava o registro; recusado, deixa as
        /// mensagens em Erros e não grava nada.
        /// </summary>
        public bool Grava()
        {
            Erros.Clear();
            // Valida o controle em edição como ao sair dele (o botão da barra não toma o foco, e o
            // ContainerControl.Validate do Mono não valida nada).
            Control ativo = form.ActiveControl;
            var validando = new CancelEventArgs();
            if (ativo != null && ativo.CausesValidation)
            {
                typeof(Control).GetMethod("OnValidating", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ativo, new object[] { validando });
                // Validated follows only when no Validating handler cancelled, as when focus
                // leaves the control.
                if (!validando.Cancel)
                    typeof(Control).GetMethod("OnValidated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ativo, new object[] { EventArgs.Empty });
            }
            foreach (Validator validador in Validadores)
            {
                // Validators of controls that are not on any form (FindForm null) are skipped, as
                // are disabled ones.
                if (validador.Enabled && validador.ControlToValidate.FindForm() != null && !validador.Validate())
                    Erros.Add(validador.Mensagem);
            }
            if (Erros.Count > 0)
                return false;

            var anterior = RegistroAtual as TerceiroBase;
            // Cloning a record of the same type keeps the properties that no control edits. A
            // record of another type, or none, starts from a new RegistroType instance, so those
            // properties take their defaults.
            TerceiroBase terceiro = anterior != null && anterior.GetType() == RegistroType ? anterior.Clone() : (TerceiroBase)Activator.CreateInstance(RegistroType);
            foreach (var campo in campos)
            {
                // Looked up on RegistroType here, not on the record's runtime type as in
                // EditaRegistros.
                PropertyInfo propriedade = RegistroType.GetProperty(campo.Value);
                if (propriedade == null)
                    continue;
                try
                {
                    // Every field is tried, so each bad value gets its own message. For example,
                    // "abc" in an int field gives "Valor inválido: abc". Other exception types are
                    // not caught here and propagate.
                    propriedade.SetValue(terceiro, Le(campo.Key, propriedade.PropertyType), null);
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException)
                {
                    Erros.Add(string.Format("Valor inválido: {0}", campo.Key.Text));
                }
            }
            if (Erros.Count > 0)
                return false;

            // If an edit changed the Id, the old record is deleted first, so the save acts as a
            // rename rather than leaving a copy.
            if (!EmInclusao && anterior != null && anterior.Id != terceiro.Id)
                TerceiroBiz.Exclui(anterior.Id);
            // By ref, so the event below receives whatever instance TerceiroBiz.Grava leaves in
            // terceiro.
            TerceiroBiz.Grava(ref terceiro);
            DataSource = TerceiroBiz.Busca(null);
            if (RegistrosGravados != null)
                RegistrosGravados(this, new RegistroEventArgs(terceiro));
            // After a successful save the form is reset to a blank new record.
            OnInclusao();
            return true;
        }

        private static void Escreve(Control controle, object valor)
        {
            if (controle is EnumComboBox)
                ((EnumComboBox)controle).SelectedEnumValue = valor;
            else if (controle is DateTextBox)
                ((DateTextBox)controle).Data = valor == null ? DateTime.MinValue : (DateTime)valor;
            else if (controle is ContaTextBox)
                ((ContaTextBox)controle).IdConta = valor == null ? 0 : Convert.ToUInt32(valor);
            else if (controle is RadioButton)
                ((RadioButton)controle).Checked = valor is bool && (bool)valor;
            else
                controle.Text = valor == null ? "" : Convert.ToString(valor, ptBR);
        }

        /// <summary>
        /// Special controls give their typed value. Plain text goes to string properties untrimmed,
        /// and blank text becomes the type's default (0 for int).
        /// </summary>
        private static object Le(Control controle, Type tipo)
        {
            object valor;
            if (controle is EnumComboBox)
                valor = ((EnumComboBox)controle).SelectedEnumValue;
            else if (controle is DateTextBox)
                valor = ((DateTextBox)controle).Data;
            else if (controle is ContaTextBox)
                valor = ((ContaTextBox)controle).IdConta;
            else if (controle is RadioButton)
                valor = ((RadioButton)controle).Checked;
            else if (tipo == typeof(string))
                return controle.Text;
            else if (controle.Text.Trim().Length == 0)
                return Activator.CreateInstance(tipo);
            else
                valor = controle.Text.Trim();
            // Enum values pass through unchanged. Everything else is converted with pt-BR, e.g. "
            // 12,5 " is trimmed and becomes 12.5 for a decimal property, and an account's uint
            // becomes an int for an int property.
            return tipo.IsEnum ? valor : Convert.ChangeType(valor, tipo, ptBR);
        }
    }
}

using System.ComponentModel;
using System.Windows.Forms;

namespace ELDETEC.Windows.Forms.Validators
{
    /// <summary>
    /// Uma regra sobre um controle, conferida ao gravar. Mensagem: o texto da última falha.
    /// </summary>
    public abstract class Validator : Component
    {
        protected Validator()
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }

        public Control ControlToValidate { get; set; }

        public string ErrorMessage { get; set; }

        public string Mensagem { get; protected set; }

        public abstract bool Validate();
    }
}

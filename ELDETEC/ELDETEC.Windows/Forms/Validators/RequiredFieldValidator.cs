namespace ELDETEC.Windows.Forms.Validators
{
    /// <summary>
    /// O controle não pode ficar em branco.
    /// </summary>
    public class RequiredFieldValidator : Validator
    {
        public override bool Validate()
        {
            Mensagem = ErrorMessage;
            return ControlToValidate.Text.Trim().Length > 0;
        }
    }
}

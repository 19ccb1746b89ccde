using System;

namespace ELDETEC.Windows.Forms.Validators
{
    /// <summary>
    /// A regra é o tratador de CustomValidation: começa válido, com a mensagem do validador.
    /// </summary>
    public class CustomValidator : Validator
    {
        public event EventHandler<CustomValidationEventArgs> CustomValidation;

        public override bool Validate()
        {
            var e = new CustomValidationEventArgs(ErrorMessage);
            if (CustomValidation != null)
                CustomValidation(this, e);
            Mensagem = e.ErrorMessage;
            return e.IsValid;
        }
    }
}

/*
 * Event data that a CustomValidation handler edits: IsValid starts true, so a handler that changes
 * nothing accepts the value.
 */
using System;

namespace ELDETEC.Windows.Forms.Validators
{
    public class CustomValidationEventArgs : EventArgs
    {
        public CustomValidationEventArgs(string errorMessage)
        {
            IsValid = true;
            ErrorMessage = errorMessage;
        }

        public bool IsValid { get; set; }

        public string ErrorMessage { get; set; }
    }
}

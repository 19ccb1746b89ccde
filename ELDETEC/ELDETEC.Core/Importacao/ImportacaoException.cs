using System;

namespace ELDETEC.Importacao
{
    /// <summary>
    /// Rejeita a linha que está sendo importada.
    /// </summary>
    public class ImportacaoException : Exception
    {
        public ImportacaoException(string mensagem) : base(mensagem)
        { }
    }
}

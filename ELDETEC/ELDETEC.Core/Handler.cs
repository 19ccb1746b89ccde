using System;

namespace ELDETEC
{
    public static class Handler
    {
        /// <summary>
        /// O resultado da função, ou o valor padrão do tipo quando ela lança.
        /// </summary>
        public static T ExceptionSafe<T>(Func<T> funcao)
        {
            try
            {
                return funcao();
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}

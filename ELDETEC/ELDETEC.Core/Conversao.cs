namespace ELDETEC
{
    public static class Conversao
    {
        /// <summary>
        /// O número do texto (sem espaços nas pontas), ou 0 quando não é um número válido.
        /// </summary>
        public static uint ParaUint(string texto)
        {
            uint numero;
            return uint.TryParse((texto ?? "").Trim(), out numero) ? numero : 0;
        }
    }
}

/*
 * An immutable month and year pair whose text form is a two-digit month and a four-digit year. The
 * constructor checks no range, so (2024, 13) prints 13/2024.
 */
namespace ELDETEC
{
    public struct MesAno
    {
        public MesAno(int ano, int mes) : this()
        {
            Ano = ano;
            Mes = mes;
        }

        public int Ano { get; private set; }

        public int Mes { get; private set; }

        /// <summary>
        /// MM/yyyy, por exemplo 03/2024.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0:00}/{1:0000}", Mes, Ano);
        }
    }
}

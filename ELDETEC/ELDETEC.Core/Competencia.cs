using System;

namespace ELDETEC
{
    /// <summary>
    /// Mês e ano de referência de um cálculo.
    /// </summary>
    public struct Competencia
    {
        public Competencia(int ano, int mes) : this()
        {
            Ano = ano;
            Mes = mes;
        }

        public int Ano { get; set; }

        public int Mes { get; set; }

        public MesAno ParaMesAno()
        {
            return new MesAno(Ano, Mes);
        }
    }
}

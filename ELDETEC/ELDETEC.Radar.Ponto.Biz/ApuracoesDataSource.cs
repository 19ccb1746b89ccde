using System.Collections.Generic;
using ELDETEC.Radar.Ponto.Objetos;

namespace ELDETEC.Radar.Ponto.Biz
{
    /// <summary>
    /// As apurações de um empregado: os movimentos do banco de horas.
    /// </summary>
    public class ApuracoesDataSource
    {
        public ApuracoesDataSource(IEnumerable<MovimentoBancoDeHoras> movimentos)
        {
            Movimentos = new List<MovimentoBancoDeHoras>(movimentos);
        }

        public List<MovimentoBancoDeHoras> Movimentos { get; private set; }
    }
}

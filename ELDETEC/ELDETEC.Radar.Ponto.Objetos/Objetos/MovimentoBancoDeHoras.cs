using System;

namespace ELDETEC.Radar.Ponto.Objetos
{
    /// <summary>
    /// Movimento apurado do banco de horas de um empregado num dia, com o saldo depois dele.
    /// </summary>
    public class MovimentoBancoDeHoras
    {
        public MovimentoBancoDeHoras()
        {
            Horas = new QuantidadeHoras();
            SaldoCompensacao = new QuantidadeHoras();
        }

        public uint IdFuncionario { get; set; }
        public DateTime Data { get; set; }
        public TipoOperacao TipoOperacao { get; set; }
        public QuantidadeHoras Horas { get; set; }
        public TipoOperacao TipoOperacaoSaldo { get; set; }
        public QuantidadeHoras SaldoCompensacao { get; set; }
    }
}

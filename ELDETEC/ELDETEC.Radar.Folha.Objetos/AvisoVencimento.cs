using System;

namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// Um aviso de vencimento gravado (AvisoVencimento.xml); dois avisos são iguais quando
    /// tipo, empregado, vencimento e descrição são iguais.
    /// </summary>
    public class AvisoVencimento
    {
        public TipoOcorrenciaVencimento Tipo { get; set; }

        public uint IdFuncionario { get; set; }

        public DateTime DataVencimento { get; set; }

        public string Descricao { get; set; }

        public override bool Equals(object obj)
        {
            var outro = obj as AvisoVencimento;
            return outro != null && Tipo == outro.Tipo && IdFuncionario == outro.IdFuncionario
                   && DataVencimento == outro.DataVencimento && Descricao == outro.Descricao;
        }

        public override int GetHashCode()
        {
            return Tuple.Create(Tipo, IdFuncionario, DataVencimento, Descricao).GetHashCode();
        }
    }
}

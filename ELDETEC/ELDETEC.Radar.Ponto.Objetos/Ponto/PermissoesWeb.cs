using System;

namespace ELDETEC.Radar.Ponto
{
    /// <summary>
    /// O que o portal do empregado mostra aos empregados de uma filial (Radar Ponto).
    /// </summary>
    [Flags]
    public enum PermissoesWeb
    {
        Nenhuma = 0,
        ConsultaPonto = 1,
        DadosPessoais = 2,
        Documentos = 4,
        Endereco = 8
    }
}

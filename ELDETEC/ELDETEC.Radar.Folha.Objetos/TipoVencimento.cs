/*
 * Expiry kinds as bit flags. Each value is a distinct power of two, so they combine, e.g. 1 | 32 =
 * 33 for experience plus holidays.
 */
using System;

namespace ELDETEC.Radar.Folha.Objetos
{
    [Flags]
    public enum TipoVencimento
    {
        ComunicacaoExperiencia = 1,
        ComunicacaoASO = 2,
        ComunicacaoTermino = 4,
        ComunicacaoEstabilidade = 8,
        ComunicacaoDependente = 16,
        ComunicacaoFerias = 32,
        ComunicacaoSindFilEmp = 64,
        ComunicacaoSindSegEmp = 128,
        ComunicacaoDependenteAdicional = 256,
        SalarioFamilia = 512
    }
}

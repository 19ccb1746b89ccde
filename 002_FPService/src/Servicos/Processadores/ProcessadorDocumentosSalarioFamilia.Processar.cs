/*
 * Builds salário-família document reminders. Only when
 * HojeDeveVerificarVencimentoFrequenciaEscolar accepts today against 31 May or 30 November of the
 * current year does every salário-família dependant of every employee become an occurrence, due on
 * the date that check returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;
using FPService.Dominio;
using DateTimeHelper = ELDETEC.DateTimeHelper;

namespace FPService.Servicos.Processadores
{
    public partial class ProcessadorDocumentosSalarioFamilia
    {
        /// <summary>
        /// In the days before 31 May or 30 November, one occurrence per salário-família dependant,
        /// due on that day; outside those windows, none.
        /// </summary>
        public IEnumerable<Ocorrencia> Processar(IEnumerable<Funcionario> funcionarios)
        {
            DateTime dataVencimento;
            var hoje = DateTimeHelper.Today;
            // The advance is the largest DiasAntecedencia among contacts that have both the
            // SalarioFamilia type and the Documento option, and 0 when none match.
            var dias = ProcessadorVencimentos.DiasAntecedencia(comunicadoVencimentos,
                x => x.TipoVencimento.HasFlag(TipoVencimento.SalarioFamilia) && x.TipoOpcaoVencimentos.HasFlag(TipoOpcaoVencimento.Documento));

            // Short-circuit order matters: when processing is off, the date check never runs and
            // dataVencimento is never read.
            if (!ProcessamentoAtivado() || !HojeDeveVerificarVencimentoFrequenciaEscolar(dias, new DateTime(hoje.Year, 5, 31), new DateTime(hoje.Year, 11, 30), out dataVencimento))
            {
                return Enumerable.Empty<Ocorrencia>();
            }

            // Unlike the base class, no date-window filter runs here; ToList evaluates at once.
            return (from funcionario in funcionarios
                    from dependente in ProcessadorDependentesIR.GetDependentes(funcionario)
                    where dependente.SalarioFamilia
                    select ProcessadorDependentesIR.NovaOcorrencia(dependente, TipoOcorrenciaVencimento.DocumentoSalarioFamilia, dataVencimento)
                        .SetEmpregado(funcionario, LeCargo(funcionario.IdCargo))).ToList();
        }
    }
}

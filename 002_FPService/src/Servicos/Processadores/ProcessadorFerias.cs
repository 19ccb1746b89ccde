/*
 * Yields one occurrence per acquisition period that still has a balance, due at the end of its
 * concession period; the base class then filters by the notice window.
 */
using System.Collections.Generic;
using System.Linq;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;
using FPService.Dominio;
using FPService.Dominio.Ocorrencias;

namespace FPService.Servicos.Processadores
{
	/// <summary>
	/// Fim do período concessivo (doze meses após o aquisitivo) dos períodos com saldo de férias.
	/// </summary>
	public class ProcessadorFerias : ProcessadorVencimentos
	{
		public ProcessadorFerias(AbreEmpresaResult empresa, IEnumerable<ComunicacaoVencimento> comunicadoVencimentos)
			: base(empresa, comunicadoVencimentos, TipoVencimento.ComunicacaoFerias)
		{
		}

		protected override IEnumerable<Ocorrencia> Busca(Funcionario funcionario)
		{
			// Periods with zero balance are skipped. An acquisition period ending on 31 Jan 2024
			// gives a concession period from 1 Feb 2024 to 31 Jan 2025, which is also the due
			// date.
			return funcionario.PeriodosAquisitivos.Where(x => x.Saldo > 0).Select(x => new OcorrenciaFerias
			{
				TipoOcorrenciaVencimento = TipoOcorrenciaVencimento.Ferias,
				InicioAquisitivo = x.Inicio,
				FimAquisitivo = x.Fim,
				InicioConcessivo = x.Fim.AddDays(1),
				FimConcessivo = x.Fim.AddYears(1),
				Saldo = x.Saldo,
				DataVencimento = x.Fim.AddYears(1)
			});
		}
	}
}

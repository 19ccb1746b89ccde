/*
 * Yields at most one occurrence per employee, for a fixed-term contract, due on its last day. It
 * is enabled by contacts that subscribe to ComunicacaoTermino.
 */
using System.Collections.Generic;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;
using FPService.Dominio;
using FPService.Dominio.Ocorrencias;

namespace FPService.Servicos.Processadores
{
	/// <summary>
	/// Término dos contratos por prazo determinado: o último dia dos dias do contrato, contados da admissão.
	/// </summary>
	public class ProcessadorContratos : ProcessadorVencimentos
	{
		public ProcessadorContratos(AbreEmpresaResult empresa, IEnumerable<ComunicacaoVencimento> comunicadoVencimentos)
			: base(empresa, comunicadoVencimentos, TipoVencimento.ComunicacaoTermino)
		{
		}

		protected override IEnumerable<Ocorrencia> Busca(Funcionario funcionario)
		{
			// Zero or negative days means there is no fixed-term contract, so nothing is yielded.
			if (funcionario.DiasContrato > 0)
			{
				// Admission counts as day one: an employee admitted on 1 March with 90 days is due
				// on 29 May, which is 1 March plus 89 days.
				yield return new OcorrenciaContrato
				{
					TipoOcorrenciaVencimento = TipoOcorrenciaVencimento.ContratoPrazoDeterminado,
					TipoContrato = funcionario.TipoContrato,
					Dias = funcionario.DiasContrato,
					DataVencimento = funcionario.DataAdmissao.AddDays(funcionario.DiasContrato - 1)
				};
			}
		}
	}
}

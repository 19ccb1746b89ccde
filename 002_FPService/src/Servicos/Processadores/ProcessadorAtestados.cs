/*
 * Turns each ASO exam of an employee into an occurrence due on its validity date. The base class
 * keeps only those inside the notice window and fills in the employee.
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
	/// Validade dos atestados de saúde ocupacional.
	/// </summary>
	public class ProcessadorAtestados : ProcessadorVencimentos
	{
		public ProcessadorAtestados(AbreEmpresaResult empresa, IEnumerable<ComunicacaoVencimento> comunicadoVencimentos)
			: base(empresa, comunicadoVencimentos, TipoVencimento.ComunicacaoASO)
		{
		}

		protected override IEnumerable<Ocorrencia> Busca(Funcionario funcionario)
		{
			// There is no filter here: every exam, past or future, becomes a candidate.
			return funcionario.ExamesASO.Select(x => new OcorrenciaAtestado
			{
				TipoOcorrenciaVencimento = TipoOcorrenciaVencimento.Aso,
				DataRealizada = x.DataRealizada,
				Tipo = x.Tipo,
				DataVencimento = x.Validade
			});
		}
	}
}

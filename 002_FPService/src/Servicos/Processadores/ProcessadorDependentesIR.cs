/*
 * Emits an occurrence for each income-tax dependant on the 21st birthday. It shares its dependant
 * lookup and occurrence builder with the salário-família processor, which supplies its own type
 * and due date.
 */
using System.Collections.Generic;
using System.Linq;
using ELDETEC;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;
using FPService.Dominio;
using FPService.Dominio.Ocorrencias;

namespace FPService.Servicos.Processadores
{
	/// <summary>
	/// Dependentes de imposto de renda que completam 21 anos.
	/// </summary>
	public class ProcessadorDependentesIR : ProcessadorVencimentos
	{
		public ProcessadorDependentesIR(AbreEmpresaResult empresa, IEnumerable<ComunicacaoVencimento> comunicadoVencimentos)
			: base(empresa, comunicadoVencimentos, TipoVencimento.ComunicacaoDependente)
		{
		}

		protected override IEnumerable<Ocorrencia> Busca(Funcionario funcionario)
		{
			// A dependant born on 10 Aug 2004 is due on 10 Aug 2025; AddYears moves a 29 Feb birth
			// to 28 Feb in a non-leap year.
			return GetDependentes(funcionario).Where(x => x.DependenteIR)
				.Select(x => NovaOcorrencia(x, TipoOcorrenciaVencimento.Dependente, x.DataNascimento.AddYears(21)));
		}

		internal static Dependente[] GetDependentes(Funcionario funcionario)
		{
			// An employee with no Folha additional information, or with information of another
			// type, yields an empty array, so callers can iterate without a null check.
			var informacaoAdicional = funcionario.GetInformacaoAdicional(Modulo.Folha) as FuncionarioFolhaInformacaoAdicional;
			return informacaoAdicional != null ? informacaoAdicional.GetDependentes() : new Dependente[0];
		}

		/// <summary>
		/// The employee columns are left empty; callers fill them afterwards with SetEmpregado.
		/// </summary>
		internal static OcorrenciaDependente NovaOcorrencia(Dependente dependente, TipoOcorrenciaVencimento tipo, System.DateTime vencimento)
		{
			return new OcorrenciaDependente
			{
				TipoOcorrenciaVencimento = tipo,
				NomeDependente = dependente.Nome,
				Parentesco = dependente.Parentesco.GetDescricao(),
				DataNascimento = dependente.DataNascimento,
				DataVencimento = vencimento
			};
		}
	}
}

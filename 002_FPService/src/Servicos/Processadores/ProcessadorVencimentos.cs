using System;
using System.Collections.Generic;
using System.Linq;
using ELDETEC.Extensions;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;
using FPService.Dominio;
using FPService.Interfaces;
using DateTimeHelper = ELDETEC.DateTimeHelper;

namespace FPService.Servicos.Processadores
{
	/// <summary>
	/// Base dos processadores ativados por um tipo de vencimento dos contatos: emite os
	/// vencimentos de hoje até hoje mais a maior antecedência dos contatos que o assinam.
	/// </summary>
	public abstract class ProcessadorVencimentos : Processador, IProcessadorVencimentos
	{
		private readonly List<ComunicacaoVencimento> comunicadoVencimentos;
		private readonly TipoVencimento tipoVencimento;

		protected ProcessadorVencimentos(AbreEmpresaResult empresa, IEnumerable<ComunicacaoVencimento> comunicadoVencimentos, TipoVencimento tipoVencimento)
			: base(empresa)
		{
			this.comunicadoVencimentos = comunicadoVencimentos.ToList();
			this.tipoVencimento = tipoVencimento;
		}

		public bool ProcessamentoAtivado()
		{
			return comunicadoVencimentos.Any(Assina);
		}

		public IEnumerable<Ocorrencia> Processar(IEnumerable<Funcionario> funcionarios)
		{
			if (!ProcessamentoAtivado())
			{
				return Enumerable.Empty<Ocorrencia>();
			}

			var hoje = DateTimeHelper.Today;
			var limite = hoje.AddDays(DiasAntecedencia(comunicadoVencimentos, Assina));

			return (from funcionario in funcionarios
			        from ocorrencia in Busca(funcionario)
			        where ocorrencia.DataVencimento.EstaEntre(hoje, limite)
			        select ocorrencia.SetEmpregado(funcionario, LeCargo(funcionario.IdCargo))).ToList();
		}

		/// <summary>
		/// Os vencimentos do empregado, com o tipo, a data e as colunas próprias preenchidos.
		/// </summary>
		protected abstract IEnumerable<Ocorrencia> Busca(Funcionario funcionario);

		/// <summary>
		/// A maior antecedência dos contatos que ativam o processador.
		/// </summary>
		internal static int DiasAntecedencia(IEnumerable<ComunicacaoVencimento> comunicadoVencimentos, Func<ComunicacaoVencimento, bool> ativa)
		{
			return comunicadoVencimentos.Where(ativa).Select(x => x.DiasAntecedencia).DefaultIfEmpty(0).Max();
		}

		private bool Assina(ComunicacaoVencimento comunicado)
		{
			return comunicado.TipoVencimento.HasFlag(tipoVencimento);
		}
	}
}

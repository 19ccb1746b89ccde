using System;
using System.Linq;
using System.Net;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;

namespace FPService.Dominio
{
	/// <summary>
	/// Um vencimento de um empregado, uma linha do aviso.
	/// </summary>
	public abstract class Ocorrencia
	{
		public TipoOcorrenciaVencimento TipoOcorrenciaVencimento { get; set; }

		public uint IdEmpregado { get; set; }

		public string NomeEmpregado { get; set; }

		public string Cargo { get; set; }

		/// <summary>
		/// Endereço do empregado; vazio quando não tem.
		/// </summary>
		public string EmailEmpregado { get; set; }

		public DateTime DataVencimento { get; set; }

		/// <summary>
		/// O que venceu (dependente, período, exame, contrato): separa os avisos de um empregado
		/// com o mesmo vencimento.
		/// </summary>
		public abstract string Descricao { get; }

		/// <summary>
		/// A linha da tabela do aviso: código, empregado, cargo e as colunas do tipo.
		/// </summary>
		public abstract string HtmlRow();

		/// <summary>
		/// Preenche as colunas do empregado e devolve a própria ocorrência.
		/// </summary>
		internal Ocorrencia SetEmpregado(Funcionario funcionario, string cargo)
		{
			IdEmpregado = funcionario.Id;
			NomeEmpregado = funcionario.Nome;
			Cargo = cargo;
			EmailEmpregado = funcionario.Email ?? string.Empty;
			return this;
		}

		/// <summary>
		/// Monta a linha com as três primeiras colunas e as dadas; datas em dd/MM/yyyy.
		/// </summary>
		protected string Linha(params object[] celulas)
		{
			var textos = new object[] { IdEmpregado, NomeEmpregado, Cargo }.Concat(celulas)
				.Select(x => x is DateTime ? ((DateTime)x).ToString("dd/MM/yyyy") : Convert.ToString(x))
				.Select(x => "<td>" + WebUtility.HtmlEncode(x) + "</td>");

			return "<tr>" + string.Concat(textos) + "</tr>";
		}

		protected static string Periodo(DateTime inicio, DateTime fim)
		{
			return string.Format("{0:dd/MM/yyyy} a {1:dd/MM/yyyy}", inicio, fim);
		}
	}
}

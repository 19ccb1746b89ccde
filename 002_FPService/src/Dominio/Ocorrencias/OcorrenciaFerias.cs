/*
 * Holds one vacation deadline, described by its acquisition period, whose table row adds the
 * concession period, remaining balance and due date after the employee columns.
 */
using System;

namespace FPService.Dominio.Ocorrencias
{
	/// <summary>
	/// Fim do período concessivo de um período aquisitivo com saldo.
	/// </summary>
	public class OcorrenciaFerias : Ocorrencia
	{
		public DateTime InicioAquisitivo { get; set; }

		public DateTime FimAquisitivo { get; set; }

		public DateTime InicioConcessivo { get; set; }

		public DateTime FimConcessivo { get; set; }

		public decimal Saldo { get; set; }

		public override string Descricao
		{
			get { return Periodo(InicioAquisitivo, FimAquisitivo); }
		}

		public override string HtmlRow()
		{
			// Saldo is a decimal, so Linha prints it with the current culture's decimal separator,
			// unlike the dates, which use a fixed pattern.
			return Linha(Descricao, Periodo(InicioConcessivo, FimConcessivo), Saldo, DataVencimento);
		}
	}
}

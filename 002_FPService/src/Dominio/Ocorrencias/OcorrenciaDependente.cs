/*
 * A dependant's due date: the dependant's name is the description that separates an employee's
 * notices, and the row adds name, kinship, birth date and due date.
 */
using System;

namespace FPService.Dominio.Ocorrencias
{
	/// <summary>
	/// Vencimento de um dependente do empregado.
	/// </summary>
	public class OcorrenciaDependente : Ocorrencia
	{
		public string NomeDependente { get; set; }

		public string Parentesco { get; set; }

		public DateTime DataNascimento { get; set; }

		public override string Descricao
		{
			get { return NomeDependente; }
		}

		public override string HtmlRow()
		{
			return Linha(NomeDependente, Parentesco, DataNascimento, DataVencimento);
		}
	}
}

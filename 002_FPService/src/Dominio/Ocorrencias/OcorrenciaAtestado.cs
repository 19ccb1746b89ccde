using System;

namespace FPService.Dominio.Ocorrencias
{
	/// <summary>
	/// Validade de um atestado de saúde ocupacional.
	/// </summary>
	public class OcorrenciaAtestado : Ocorrencia
	{
		public DateTime DataRealizada { get; set; }

		public string Tipo { get; set; }

		public override string Descricao
		{
			get { return Tipo; }
		}

		public override string HtmlRow()
		{
			return Linha(DataRealizada, Tipo, DataVencimento);
		}
	}
}

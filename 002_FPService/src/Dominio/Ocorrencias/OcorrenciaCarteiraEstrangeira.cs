using System;

namespace FPService.Dominio.Ocorrencias
{
	/// <summary>
	/// Validade da carteira de trabalho de um estrangeiro.
	/// </summary>
	public class OcorrenciaCarteiraEstrangeira : Ocorrencia
	{
		public string CarteiraEstrangeira { get; set; }

		public DateTime DataChegada { get; set; }

		public override string Descricao
		{
			get { return CarteiraEstrangeira; }
		}

		public override string HtmlRow()
		{
			return Linha(CarteiraEstrangeira, DataChegada, DataVencimento);
		}
	}
}

namespace FPService.Dominio.Ocorrencias
{
	/// <summary>
	/// Término de um contrato por prazo determinado.
	/// </summary>
	public class OcorrenciaContrato : Ocorrencia
	{
		public string TipoContrato { get; set; }

		public int Dias { get; set; }

		public override string Descricao
		{
			get { return TipoContrato; }
		}

		public override string HtmlRow()
		{
			return Linha(TipoContrato, Dias, DataVencimento);
		}
	}
}

namespace FPService.Dominio
{
	/// <summary>
	/// Aviso de ocorrências
	/// </summary>
	public abstract class Aviso
	{
		/// <summary>
		/// Assunto do aviso
		/// </summary>
		public string Assunto { get; set; }

		/// <summary>
		/// Cabeçalho do aviso
		/// </summary>
		public string Cabecalho { get; set; }

		/// <summary>
		/// Tabela de ocorrências do aviso
		/// </summary>
		public TabelaOcorrencias TabelaOcorrencias { get; set; }

		/// <summary>
		/// Rodapé do aviso
		/// </summary>
		public string Rodape { get; set; }

		/// <summary>
		/// Empresa em que as ocorrências aconteceram
		/// </summary>
		public string Empresa { get; set; }
	}
}

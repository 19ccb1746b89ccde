using System.Collections.Generic;

namespace FPService.Dominio
{
	/// <summary>
	/// A tabela de um aviso: a linha de cabeçalho e as ocorrências.
	/// </summary>
	public class TabelaOcorrencias
	{
		public string CabecalhoHtml { get; set; }

		public IEnumerable<Ocorrencia> Ocorrencias { get; set; }
	}
}

/*
 * Maps each occurrence to one record to save, stamping every record with the given type; Select is
 * deferred until enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using ELDETEC.Radar.Folha.Objetos;
using FPService.Dominio;

namespace FPService.Factories
{
	/// <summary>
	/// Os avisos a gravar, um por ocorrência.
	/// </summary>
	public static class AvisoXmlFactory
	{
		public static IEnumerable<AvisoVencimento> MontarAvisos(TipoOcorrenciaVencimento tipo, IList<Ocorrencia> ocorrencias)
		{
			return ocorrencias.Select(x => new AvisoVencimento
			{
				Tipo = tipo,
				IdFuncionario = x.IdEmpregado,
				DataVencimento = x.DataVencimento,
				Descricao = x.Descricao
			});
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Data;
using ELDETEC.Radar.Folha.Objetos;
using FPService.Dominio;
using FPService.Factories;
using FPService.Interfaces;

namespace FPService.Servicos
{
	/// <summary>
	/// Implementação de IAvisadorVencimentos que grava no banco 
	/// os avisos de vencimento ainda não gravados.
	/// </summary>
	public class AvisadorVencimentosXml : IAvisadorVencimentos
	{		
		private readonly AbreEmpresaResult empresa;
		private readonly AvisoVencimentosDataService avisoVencimentosDataService;

		public AvisadorVencimentosXml(AbreEmpresaResult empresa, 
			AvisoVencimentosDataService avisoVencimentosDataService)
		{
			this.empresa = empresa;
			this.avisoVencimentosDataService = avisoVencimentosDataService;
		}

		/// <summary>
		/// Existing alerts are read before the new ones are built, and only those not already
		/// stored are written, so a repeated run stores no duplicates.
		/// </summary>
		public void Avisar(IList<Ocorrencia> ocorrencias)
		{
			var avisos = avisoVencimentosDataService.Busca(empresa);

			var ocorrenciasPorTipo = from ocorrencia in ocorrencias
									 group ocorrencia by ocorrencia.TipoOcorrenciaVencimento;

			// Except relies on AvisoVencimento equality, so what counts as a duplicate depends on
			// how that type compares instances.
			var novos = MontaAvisos(ocorrenciasPorTipo).Except(avisos).ToList();

			// Any failure while storing is swallowed, so the remaining alerts in the list are not
			// written and the caller is not told.
			try
			{
				foreach (var novo in novos)
				{
					avisoVencimentosDataService.Grava(empresa, novo);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Builds the alerts type by type; a type whose occurrences yield no alerts adds nothing.
		/// </summary>
		private static IEnumerable<AvisoVencimento> MontaAvisos(IEnumerable<IGrouping<TipoOcorrenciaVencimento, Ocorrencia>> ocorrenciasPorTipo)
		{
			var avisos = new List<AvisoVencimento>();

			foreach (var ocorrenciaPorTipo in ocorrenciasPorTipo)
			{
				var tipo = ocorrenciaPorTipo.Key;
				var ocorrencias = ocorrenciaPorTipo.ToList();

				avisos.AddRange(AvisoXmlFactory.MontarAvisos(tipo, ocorrencias));
			}

			return avisos;
		}
	}
}

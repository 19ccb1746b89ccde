using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ELDETEC.Helpers;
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

			// A failure while storing an alert is written to the EventLog, as the e-mail senders do,
			// and the remaining alerts are still stored.
			foreach (var novo in novos)
			{
				try
				{
					avisoVencimentosDataService.Grava(empresa, novo);
				}
				catch (Exception ex)
				{
					LOGHelper.WriteEventLog(string.Format("Empresa: {0}\n{1}", empresa.Empresa, ex), "Aviso Vencimentos", EventLogEntryType.Error);
				}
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

using System;
using System.Diagnostics;
using System.Linq;
using ELDETEC.Helpers;
using ELDETEC.Radar;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Folha.Data;
using FPService.Interfaces;
using FPService.Servicos;
using FPService.Servicos.Processadores;

namespace FPService
{
	/// <summary>
	/// Uma passada dos avisos de vencimento por todas as empresas com a Folha instalada.
	/// </summary>
	public class AvisosVencimentosService
	{
		/// <summary>
		/// Por empresa: os vencimentos dos empregados não demitidos são gravados como avisos e
		/// enviados aos contatos; a falha de uma empresa é registrada e as outras seguem.
		/// </summary>
		public void DispararAvisos()
		{
			foreach (var nome in RadarInterop.GetEmpresasInstaladas(Modulo.Folha) ?? new string[0])
			{
				try
				{
					DispararAvisos(new AbreEmpresaResult(nome, ushort.MaxValue, false));
				}
				catch (Exception ex)
				{
					LOGHelper.WriteEventLog(string.Format("Empresa: {0}\n{1}", nome, ex), "Aviso Vencimentos", EventLogEntryType.Error);
				}
			}
		}

		private static void DispararAvisos(AbreEmpresaResult empresa)
		{
			var contatos = ComunicacaoVencimentoDataService.Instance.Busca(empresa).ToList();
			var funcionarios = new FuncionarioBiz(empresa).Busca().Where(x => x.DataDemissao == DateTime.MinValue).ToList();

			var processadores = new IProcessadorVencimentos[]
			{
				new ProcessadorAtestados(empresa, contatos),
				new ProcessadorContratos(empresa, contatos),
				new ProcessadorDependentesIR(empresa, contatos),
				new ProcessadorFerias(empresa, contatos),
				new ProcessadorDocumentosSalarioFamilia(empresa, contatos)
			};

			var ocorrencias = processadores.Where(x => x.ProcessamentoAtivado()).SelectMany(x => x.Processar(funcionarios)).ToList();

			if (ocorrencias.Count == 0)
			{
				return;
			}

			new AvisadorVencimentosXml(empresa, AvisoVencimentosDataService.Instance).Avisar(ocorrencias);
			new AvisadorVencimentosEmail(empresa, contatos).Avisar(ocorrencias);
		}
	}
}

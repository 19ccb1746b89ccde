using ELDETEC.Radar.Folha.Objetos;
using FPService.Servicos;

namespace FPService.Factories
{
	internal static class EmailMessageSenderFactory
	{
		/// <summary>
		/// Dependentes também vão a cada empregado; os outros tipos, só ao contato.
		/// </summary>
		public static EmailMessageSender Create(ComunicacaoVencimento comunicado, TipoOcorrenciaVencimento tipo)
		{
			if (tipo == TipoOcorrenciaVencimento.Dependente)
			{
				return new EmailMessageToEmpregadoSender();
			}

			return new EmailMessageSender();
		}
	}
}

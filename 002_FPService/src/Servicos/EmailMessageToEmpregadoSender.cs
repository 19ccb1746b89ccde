/*
 * Extends the group sender to mail each employee as well. Every occurrence with an employee
 * address gets its own single-row alert. Afterwards, the base sender still mails the whole group
 * to the contact, so the contact receives the group even if employee mails fail.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Mail;
using ELDETEC.Helpers;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;
using FPService.Dominio;
using FPService.Factories;

namespace FPService.Servicos
{
	internal class EmailMessageToEmpregadoSender : EmailMessageSender
	{
		public override void Send(AbreEmpresaResult empresa, SmtpClient smtpClient, InformacaoContaEMail email, IGrouping<TipoOcorrenciaVencimento, Ocorrencia> ocorrenciaPorTipo,
		                          ComunicacaoVencimento comunicado)
		{
			foreach (var ocorrencia in ocorrenciaPorTipo)
			{
				try
				{
					// Only an address exactly equal to string.Empty is skipped. A null address
					// reaches the MailMessage constructor, and its exception is logged below.
					if (ocorrencia.EmailEmpregado == string.Empty)
					{
						continue;
					}

					var ocorrencias = new[] { ocorrencia };

					TipoOcorrenciaVencimento tipoOcorrencia = GetTipoOcorrenciaEmpregado(ocorrencia.TipoOcorrenciaVencimento);

					var aviso = AvisoEmailFactory.MontarAviso(empresa, tipoOcorrencia, ocorrencias);

					var emailMessage = new MailMessage(email.EmailAddress, ocorrencia.EmailEmpregado);

					InternalSend(email, emailMessage, smtpClient, aviso);
				}
				catch (Exception ex)
				{
					// Each employee failure is logged, and the loop goes on with the next
					// occurrence.
					LOGHelper.WriteEventLog(string.Format("Empresa: {0}\n{1}", empresa.Empresa, ex), "Aviso Vencimentos", EventLogEntryType.Error);
				}
			}

			base.Send(empresa, smtpClient, email, ocorrenciaPorTipo, comunicado);
		}

		/// <summary>
		/// Only Dependente is remapped, to DependenteEmpregado, to pick the employee-facing alert.
		/// For example, Ferias stays Ferias.
		/// </summary>
		private TipoOcorrenciaVencimento GetTipoOcorrenciaEmpregado(TipoOcorrenciaVencimento tipoOcorrenciaVencimentoEmpresa)
		{
			switch (tipoOcorrenciaVencimentoEmpresa)
			{
			case TipoOcorrenciaVencimento.Dependente:
				return TipoOcorrenciaVencimento.DependenteEmpregado;
			default:
				return tipoOcorrenciaVencimentoEmpresa;
			}
		}
	}
}

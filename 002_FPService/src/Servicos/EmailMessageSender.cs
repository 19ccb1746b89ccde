/*
 * Sends one alert e-mail per occurrence group. The factory builds the alert, and the message goes
 * from the account address to the contact. InternalSend then sets the subject, HTML body and
 * optional read receipt, and sends through the caller's SMTP client.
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
	internal class EmailMessageSender
	{
		public virtual void Send(AbreEmpresaResult empresa, SmtpClient smtpClient, InformacaoContaEMail email, IGrouping<TipoOcorrenciaVencimento, Ocorrencia> ocorrenciaPorTipo,
		                         ComunicacaoVencimento comunicado)
		{
			try
			{
				var aviso = AvisoEmailFactory.MontarAviso(empresa, ocorrenciaPorTipo.Key, ocorrenciaPorTipo.ToList());

				// Semicolons become commas so a field holding several recipients parses as an
				// address list.
				var emailMessage = new MailMessage(email.EmailAddress, comunicado.Email.Replace(";", ","));

				InternalSend(email, emailMessage, smtpClient, aviso);
			}
			catch (Exception ex)
			{
				// A failure is logged with the company name and swallowed, so the caller goes on
				// to the next group.
				LOGHelper.WriteEventLog(string.Format("Empresa: {0}\n{1}", empresa.Empresa, ex), "Aviso Vencimentos", EventLogEntryType.Error);
			}
		}

		protected void InternalSend(InformacaoContaEMail email, MailMessage emailMessage, SmtpClient smtpClient, Aviso aviso)
		{
			// Adds a read-receipt request to the account's own address when the account asks for
			// confirmation.
			if (email.RequestConfirmation)
			{
				emailMessage.Headers.Add("Disposition-Notification-To", email.EmailAddress);
			}

			emailMessage.Subject = aviso.Assunto;
			emailMessage.Body = aviso.ToString();
			emailMessage.IsBodyHtml = true;

			smtpClient.Send(emailMessage);
		}
	}
}

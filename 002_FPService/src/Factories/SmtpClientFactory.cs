using System.Net.Mail;
using ELDETEC.Radar.Objetos;

namespace FPService.Factories
{
	public static class SmtpClientFactory
	{
		/// <summary>
		/// Um cliente para o servidor SMTP da conta.
		/// </summary>
		public static SmtpClient FromInformacaoContaEmail(InformacaoContaEMail email)
		{
			return new SmtpClient(email.ConfiguracaoSMTP.Host, email.ConfiguracaoSMTP.Port);
		}
	}
}

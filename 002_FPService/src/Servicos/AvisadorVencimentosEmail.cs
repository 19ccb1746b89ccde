/*
 * Sends expiration alerts by e-mail. Occurrences are grouped by type, and the stored e-mail
 * account is read and checked for an SMTP configuration with a host and a port. Then, for each
 * contact with an address, one SMTP client is opened and each group whose type the contact
 * subscribed to goes to a sender chosen by a factory. A missing setting ends the run with nothing
 * sent and no error.
 */
using System.Collections.Generic;
using System.Linq;
using ELDETEC.Helpers;
using ELDETEC.Radar;
using ELDETEC.Radar.Data;
using ELDETEC.Radar.Folha.Objetos;
using FPService.Dominio;
using FPService.Factories;
using FPService.Interfaces;

namespace FPService.Servicos
{
	/// <summary>
	/// Faz uma comunicação de vencimentos por Email.
	/// </summary>
	public class AvisadorVencimentosEmail : IAvisadorVencimentos
	{
		/// <summary>
		/// Shared singleton instance, read once per Avisar call.
		/// </summary>
		private readonly EMailDataService eMailDataService = EMailDataService.Instance;

		private readonly AbreEmpresaResult empresa;
		private readonly List<ComunicacaoVencimento> comunicadoVencimentos;

		/// <summary>
		/// Construtor para comunicação de vencimentos por Email
		/// </summary>
		/// <param name="empresa">Objeto da empresa que será analisada, nome, base, coligada, etc</param>
		/// <param name="comunicadoVencimentos">Lista dos contatos para o aviso de vencimento por email</param>
		public AvisadorVencimentosEmail(AbreEmpresaResult empresa, IEnumerable<ComunicacaoVencimento> comunicadoVencimentos)
		{
			this.empresa = empresa;
			// The contacts are copied to a list because Avisar enumerates them twice.
			this.comunicadoVencimentos = comunicadoVencimentos.ToList();
		}

		public void Avisar(IList<Ocorrencia> ocorrencias)
		{
			// Returns when every contact address equals string.Empty, or when there are no
			// contacts, since All is true for an empty list. A null address is not empty here, but
			// the loop below skips it.
			if (comunicadoVencimentos.All(x => x.Email == string.Empty))
			{
				return;
			}

			// The grouping is deferred, so it is evaluated again for each contact that reaches the
			// filter inside the loop.
			var ocorrenciasPorTipo = from ocorrencia in ocorrencias
									 group ocorrencia by ocorrencia.TipoOcorrenciaVencimento;
			
			var email = eMailDataService.Le();

			if (email == null || email.ConfiguracaoSMTP == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(email.ConfiguracaoSMTP.Host) || email.ConfiguracaoSMTP.Port == 0)
			{
				return;
			}
			
			foreach (var comunicado in comunicadoVencimentos)
			{
				if (string.IsNullOrEmpty(comunicado.Email))
				{
					continue;
				}
				
				// One SMTP client is created per contact and shared by all of that contact's
				// groups. It is disposed before the next contact.
				using (var smtpClient = SmtpClientFactory.FromInformacaoContaEmail(email))
				{
					var ocorrenciasPorTipoAviso = ocorrenciasPorTipo
						.Where(x => ValidaTipoOcorrencia(x.Key, comunicado.TipoVencimento));

					foreach (var ocorrenciaPorTipo in ocorrenciasPorTipoAviso)
					{
						var tipo = ocorrenciaPorTipo.Key;

						var emailMessageSender = EmailMessageSenderFactory.Create(comunicado, tipo);

						emailMessageSender.Send(empresa, smtpClient, email, ocorrenciaPorTipo, comunicado);
					}
				}
			}
		}

		/// <summary>
		/// Maps an occurrence type to the flag the contact needs in TipoVencimento. For example,
		/// Experiencia and ExperienciaEmpregado both require ComunicacaoExperiencia. Any type not
		/// listed returns false, so its group is never sent.
		/// </summary>
		public bool ValidaTipoOcorrencia(TipoOcorrenciaVencimento tipoOcorrenciaVencimento, TipoVencimento tipoVencimento)
		{
			switch (tipoOcorrenciaVencimento)
			{
				case TipoOcorrenciaVencimento.Experiencia:
				case TipoOcorrenciaVencimento.ExperienciaEmpregado:
					return tipoVencimento.HasFlag(TipoVencimento.ComunicacaoExperiencia);

				case TipoOcorrenciaVencimento.Aso:
					return tipoVencimento.HasFlag(TipoVencimento.ComunicacaoASO);

				case TipoOcorrenciaVencimento.ContratoPrazoDeterminado:
				case TipoOcorrenciaVencimento.ContratoPrazoDeterminadoEmpregado:
					return tipoVencimento.HasFlag(TipoVencimento.ComunicacaoTermino);

				case TipoOcorrenciaVencimento.Estabilidade:
					return tipoVencimento.HasFlag(TipoVencimento.ComunicacaoEstabilidade);

				case TipoOcorrenciaVencimento.Dependente:
					return tipoVencimento.HasFlag(TipoVencimento.ComunicacaoDependente);

				case TipoOcorrenciaVencimento.Ferias:
					return tipoVencimento.HasFlag(TipoVencimento.ComunicacaoFerias);

				case TipoOcorrenciaVencimento.SindicatoFilia:
					return tipoVencimento.HasFlag(TipoVencimento.ComunicacaoSindFilEmp);

				case TipoOcorrenciaVencimento.SindicatoSegue:
					return tipoVencimento.HasFlag(TipoVencimento.ComunicacaoSindSegEmp);

				case TipoOcorrenciaVencimento.DependenteAdicional:
				case TipoOcorrenciaVencimento.DependenteAdicionalEmpregado:
					return tipoVencimento.HasFlag(TipoVencimento.ComunicacaoDependenteAdicional);

				default:
					return false;
			}
		}
	}
}

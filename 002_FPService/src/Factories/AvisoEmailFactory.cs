/*
 * Picks the e-mail notice class from the occurrence type and hands it only the occurrences of the
 * matching subclass. OfType quietly drops any other subclass, so a mixed list yields a notice
 * holding just the matching ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Objetos;
using FPService.Dominio;
using FPService.Dominio.Avisos.Email;
using FPService.Dominio.Ocorrencias;

namespace FPService.Factories
{
	/// <summary>
	/// O aviso por e-mail de cada tipo de ocorrência.
	/// </summary>
	public static class AvisoEmailFactory
	{
		public static AvisoEmail MontarAviso(AbreEmpresaResult empresa, TipoOcorrenciaVencimento tipo, IEnumerable<Ocorrencia> ocorrencias)
		{
			switch (tipo)
			{
				case TipoOcorrenciaVencimento.Aso:
					return new AvisoEmailAtestados(empresa, ocorrencias.OfType<OcorrenciaAtestado>().ToList());

				case TipoOcorrenciaVencimento.ContratoPrazoDeterminado:
					return new AvisoEmailContratos(empresa, ocorrencias.OfType<OcorrenciaContrato>().ToList());

				case TipoOcorrenciaVencimento.Dependente:
				// Both dependant types build the same notice class.
				case TipoOcorrenciaVencimento.DependenteEmpregado:
					return new AvisoEmailDependenteIR(empresa, ocorrencias.OfType<OcorrenciaDependente>().ToList());

				case TipoOcorrenciaVencimento.Ferias:
					return new AvisoEmailFerias(empresa, ocorrencias.OfType<OcorrenciaFerias>().ToList());

				case TipoOcorrenciaVencimento.CarteiraEstrangeira:
					return new AvisoEmailCarteirasEstrangeiras(empresa, ocorrencias.OfType<OcorrenciaCarteiraEstrangeira>().ToList());

				// Any type not listed, such as DocumentoSalarioFamilia, throws
				// NotSupportedException.
				default:
					throw new NotSupportedException("Não há aviso por e-mail para " + tipo);
			}
		}
	}
}

using System;
using System.Xml;

/// <summary>
/// The CT-e event reception service (cteRecepcaoEvento), called like CWSDL_SEFAZ_NfeRecepcaoEvento but
/// in the CT-e namespace and with the cteCabecMsg header: the CT-e event job sends eventoCTe through it.
/// </summary>
internal class CWSDL_SEFAZ_CteRecepcaoEvento : CWSDL_SEFAZ_WCF
{
	protected override XmlNode OnChamar(string sVersaoDados, int iUF, XmlNode xmlDadoscMsg)
	{
		var cliente = new nflwcf.ClienteSoap<nflwcf.IChamadaSoap>(GetCustomBinding(), GetEndpointAddress(), "http://www.portalfiscal.inf.br/cte/wsdl/CteRecepcaoEvento");
		cliente.ClientCredentials.ClientCertificate.Certificate = GetCertificate();
		return cliente.Chamar("cteRecepcaoEvento", "cteCabecMsg", new nflwcf.CabecMsg { cUF = Convert.ToString(iUF), versaoDados = sVersaoDados }, xmlDadoscMsg);
	}
}

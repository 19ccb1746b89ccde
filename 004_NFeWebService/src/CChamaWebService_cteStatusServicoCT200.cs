/// <summary>
/// Calls the cteStatusServicoCT operation. Without a WSDL file it uses pre-generated SOAP 1.2
/// clients: m_cAmbiente 1 picks the _Pro_ namespaces and any other value the _Hom_ ones, and within
/// each, m_ltpSEFAZ 7 picks SVC_RS while 8 and every other value pick SVC_SP. Each branch builds a
/// client from the base class's binding and endpoint, attaches the certificate, fills a header with
/// cUF and versaoDados, and passes it by reference along with the data node. With a WSDL file, the
/// base class's reflection path calls the class and method named by the two name overrides.
/// </summary>
internal class CChamaWebService_cteStatusServicoCT200 : CChamaWebService_cte
{
    public CChamaWebService_cteStatusServicoCT200(CChamaWebServiceParam param) : base(param)
    {
    }

    protected override System.Xml.XmlNode OnChamarStatico(string sVersaoDados_CabecMsg, int iUF_CabecMsg, System.Xml.XmlNode xmlDadoscMsg)
    {
        System.Xml.XmlNode xmlRetorno = default;
        switch (base.m_param.m_cAmbiente)
        {
            case 1:
                {
                    switch (base.m_param.m_ltpSEFAZ)
                    {
                        case 7u:
                            {
                                // A new binding and endpoint are built for every call; the
                                // binding's UseDefaultWebProxy picks up any proxy that
                                // ChamarStatico set as the process default.
                                var cliente = new selrovia.CteStatusServico200_Pro_SVC_RS.CteStatusServicoSoap12Client(base.OnGetCustomBinding(), base.OnGetEndpointAddress());
                                var oCabecMsg = new selrovia.CteStatusServico200_Pro_SVC_RS.cteCabecMsg();
                                // The certificate is reloaded from the parameter bytes on each
                                // call and is set before the request, because the binding requires
                                // a client certificate.
                                cliente.ClientCredentials.ClientCertificate.Certificate = base.OnGetCertificate();
                                oCabecMsg.cUF = System.Convert.ToString(iUF_CabecMsg);
                                oCabecMsg.versaoDados = sVersaoDados_CabecMsg;
                                // The header goes by reference, so the client can write a returned
                                // header back into oCabecMsg; only the returned node is passed on.
                                xmlRetorno = cliente.cteStatusServicoCT(ref oCabecMsg, xmlDadoscMsg);
                                break;
                            }

                        case 8u:
                            {
                                var cliente = new selrovia.CteStatusServico200_Pro_SVC_SP.CteStatusServicoSoap12Client(base.OnGetCustomBinding(), base.OnGetEndpointAddress());
                                var oCabecMsg = new selrovia.CteStatusServico200_Pro_SVC_SP.cteCabecMsg();
                                cliente.ClientCredentials.ClientCertificate.Certificate = base.OnGetCertificate();
                                oCabecMsg.cUF = System.Convert.ToString(iUF_CabecMsg);
                                oCabecMsg.versaoDados = sVersaoDados_CabecMsg;
                                xmlRetorno = cliente.cteStatusServicoCT(ref oCabecMsg, xmlDadoscMsg);
                                break;
                            }

                        // Any m_ltpSEFAZ other than 7 or 8 uses the same SVC_SP client as 8.
                        default:
                            {
                                var cliente = new selrovia.CteStatusServico200_Pro_SVC_SP.CteStatusServicoSoap12Client(base.OnGetCustomBinding(), base.OnGetEndpointAddress());
                                var oCabecMsg = new selrovia.CteStatusServico200_Pro_SVC_SP.cteCabecMsg();
                                cliente.ClientCredentials.ClientCertificate.Certificate = base.OnGetCertificate();
                                oCabecMsg.cUF = System.Convert.ToString(iUF_CabecMsg);
                                oCabecMsg.versaoDados = sVersaoDados_CabecMsg;
                                xmlRetorno = cliente.cteStatusServicoCT(ref oCabecMsg, xmlDadoscMsg);
                                break;
                            }
                    }

                    break;
                }

            // Every m_cAmbiente other than 1 uses the _Hom_ clients, with the same m_ltpSEFAZ
            // choice as the branch above.
            default:
                {
                    switch (base.m_param.m_ltpSEFAZ)
                    {
                        case 7u:
                            {
                                var cliente = new selrovia.CteStatusServico200_Hom_SVC_RS.CteStatusServicoSoap12Client(base.OnGetCustomBinding(), base.OnGetEndpointAddress());
                                var oCabecMsg = new selrovia.CteStatusServico200_Hom_SVC_RS.cteCabecMsg();
                                cliente.ClientCredentials.ClientCertificate.Certificate = base.OnGetCertificate();
                                oCabecMsg.cUF = System.Convert.ToString(iUF_CabecMsg);
                                oCabecMsg.versaoDados = sVersaoDados_CabecMsg;
                                xmlRetorno = cliente.cteStatusServicoCT(ref oCabecMsg, xmlDadoscMsg);
                                break;
                            }

                        case 8u:
                            {
                                var cliente = new selrovia.CteStatusServico200_Hom_SVC_SP.CteStatusServicoSoap12Client(base.OnGetCustomBinding(), base.OnGetEndpointAddress());
                                var oCabecMsg = new selrovia.CteStatusServico200_Hom_SVC_SP.cteCabecMsg();
                                cliente.ClientCredentials.ClientCertificate.Certificate = base.OnGetCertificate();
                                oCabecMsg.cUF = System.Convert.ToString(iUF_CabecMsg);
                                oCabecMsg.versaoDados = sVersaoDados_CabecMsg;
                                xmlRetorno = cliente.cteStatusServicoCT(ref oCabecMsg, xmlDadoscMsg);
                                break;
                            }

                        // As in the branch above, any value other than 7 or 8 falls back to the
                        // SVC_SP client.
                        default:
                            {
                                var cliente = new selrovia.CteStatusServico200_Hom_SVC_SP.CteStatusServicoSoap12Client(base.OnGetCustomBinding(), base.OnGetEndpointAddress());
                                var oCabecMsg = new selrovia.CteStatusServico200_Hom_SVC_SP.cteCabecMsg();
                                cliente.ClientCredentials.ClientCertificate.Certificate = base.OnGetCertificate();
                                oCabecMsg.cUF = System.Convert.ToString(iUF_CabecMsg);
                                oCabecMsg.versaoDados = sVersaoDados_CabecMsg;
                                xmlRetorno = cliente.cteStatusServicoCT(ref oCabecMsg, xmlDadoscMsg);
                                break;
                            }
                    }

                    break;
                }
        }

        // Every branch assigns xmlRetorno, so this is whatever the service returned, possibly
        // null; Executar treats any return as success.
        return xmlRetorno;
    }

    /// <summary>
    /// Used only on the WSDL path: the generated proxy class name, the same for every version and
    /// state.
    /// </summary>
    protected override string OnGetServiceName(string sVersaoDados_CabecMsg, ushort iUF)
    {
        return "CteStatusServico";
    }

    protected override string OnGetFuncao(string sVersaoDados_CabecMsg, ushort iUF)
    {
        return "cteStatusServicoCT";
    }
}

/*
 * Wraps each operation of a ReceptorClient service proxy in the same retry loop. Every public
 * method copies inherited connection settings into the process-wide ServicePointManager, builds a
 * new HTTPS WSHttpBinding and endpoint from m_sURI, makes one service call and closes the client.
 * A failed attempt waits and then retries until m_iQuantidadeTentativas attempts are used up, and
 * the last failure is rethrown. After every attempt, whether it succeeded or failed, the finally
 * block restores the global network settings from CVariaveisPublicasOriginais and aborts any
 * client still open, so no connection state passes from one attempt or call to the next.
 */
using System;
using System.ServiceModel;
using RENLELIO;
using nflwcf.FenriVio;

/// <summary>
/// Declares no fields of its own. Every setting it reads (attempt count, timeout, proxy, URI,
/// certificate, protocol and service-point options) is an inherited m_ member, so those must be set
/// before any of these methods is called.
/// </summary>
internal class CWSDL_FENRIVIO : CWSDL_SEFAZ
{
    public CWSDL_FENRIVIO()
    {
    }

    // 07/11/2019
    private void Finalizar()
    {
    }

    /// <summary>
    /// Sends one DadosXmlNFe, with the caller's username and password as operation arguments,
    /// through ReceptorClient.GuardaNFe and returns the service's result. It returns
    /// default(ResultadoGuardaNFe) without contacting the service when m_iQuantidadeTentativas is
    /// zero or less, or when m_WSDLDinamico is true. It throws the last exception when every
    /// attempt fails.
    /// </summary>
    public ResultadoGuardaNFe GuardaNFe(string username, string password, DadosXmlNFe nfe)
    {
        // The method returns this starting value whenever no service call completes, as in dynamic
        // mode or with a zero attempt count.
        ResultadoGuardaNFe result = default(ResultadoGuardaNFe);
        WSHttpBinding binding = default(WSHttpBinding);
        int Tentativa;
        ReceptorClient Connector = default(ReceptorClient);
        EndpointAddress EndPointAddress = default(EndpointAddress);
        System.TimeSpan time = default(System.TimeSpan);
        bool Enviado = false;			// Identifica que o dado ja foi enviado corretamente ao webservice... atribuindo true ele cancela o loop do while...

        // Fazer loop para reenviar os dados caso ocorra algum erro inesperado...
        Tentativa = 0;
        // The loop ends on the first success or when the count runs out. For example, with 3
        // attempts Tentativa takes 0, 1 and 2: a failure at 0 or 1 sleeps and retries, and a
        // failure at 2 is rethrown.
        while (Tentativa < m_iQuantidadeTentativas && !Enviado)
        {
            try
            {
                if (m_bIgnorar_ServerCertificate)
                {
                    // The global callback is replaced only when the flag is set. Otherwise it
                    // keeps whatever value it holds, which the finally block of any earlier
                    // attempt reset to the original.
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = Module1.ValidarCertificadoServidor;  // 15/04/2015
                }

                // These ServicePointManager properties are static and apply to the whole process.
                // Any other thread making HTTP requests during this attempt sees these values
                // until the finally block runs.
                System.Net.ServicePointManager.SecurityProtocol = m_ProtocoloDeSeguranca;
                System.Net.ServicePointManager.Expect100Continue = m_Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = m_MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = m_MaxServicePoints;


                // When m_WSDLDinamico is true this whole block is skipped, but Enviado still
                // becomes true. The loop then ends after one pass and the initial result is
                // returned without any network call.
                if (!m_WSDLDinamico)
                {

                    // A non-empty server name installs a process-wide default proxy with network
                    // credentials, and UseDefaultWebProxy below makes the binding go through it.
                    // With an empty name, whatever default proxy is already set stays in effect.
                    if (m_sProxyServer.Length > 0)
                    {
                        System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(m_sProxyServer, m_iProxyPort);
                        System.Net.WebRequest.DefaultWebProxy.Credentials = new System.Net.NetworkCredential(m_sProxyServer_Usuario, m_sProxyServer_Senha, m_sProxyServer_Dominio);
                    }

                    binding = null;
                    // A new binding and a new client are built on every attempt, so a channel
                    // faulted by an earlier failure is never reused.
                    binding = new WSHttpBinding();

                    binding.UseDefaultWebProxy = true;
                    // Transport mode means HTTPS, using the protocol chosen through
                    // SecurityProtocol above. ClientCredentialType None means no client
                    // certificate or HTTP authentication is sent at the transport level.
                    binding.Security.Mode = SecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

                    // m_iTimeOut is in milliseconds and is accepted only from 1 to 3600000 (one
                    // hour). It becomes ticks at 10000 per millisecond, so 30000 gives 300,000,000
                    // ticks, or 30 seconds. Values outside that range leave the binding's own
                    // defaults, and only the send and close timeouts are changed.
                    if (m_iTimeOut > 0 && m_iTimeOut <= 3600000)
                    {
                        time = new System.TimeSpan(((long)m_iTimeOut) * 10000);
                        binding.SendTimeout = time;
                        binding.CloseTimeout = time;
                    }

                    EndPointAddress = null;
                    EndPointAddress = new EndpointAddress(m_sURI);
                    Connector = null;
                    Connector = new ReceptorClient(binding, EndPointAddress);

                    // The service call is the only step whose result matters. Any exception here,
                    // or in the setup above, counts as a failed attempt.
                    result = Connector.GuardaNFe(username, password, nfe);

                    // After a clean Close, Connector is cleared so the finally block does not
                    // abort a client that has already closed.
                    Connector.Close();
                    Connector = null;
                }

                // This line is reached after a successful call and also when the dynamic branch
                // was skipped; in both cases the while condition stops the loop.
                Enviado = true;
            }
            // 13/04/2009
            catch (Exception ex)
            {
                // The exception is rethrown only on the final attempt. Earlier failures wait one
                // second, and then the finally block and the counter increment run before the next
                // pass.
                if (Tentativa + 1 >= m_iQuantidadeTentativas)
                {
                    throw ex;
                }
                System.Threading.Thread.Sleep(1000);
            }
            finally
            {
                // The finally block runs after every attempt, including a success and a rethrow.
                // It restores the certificate callback, Expect100Continue, idle time, maximum
                // service points and default proxy from the values held in
                // CVariaveisPublicasOriginais.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = CVariaveisPublicasOriginais.RemoteCertificateValidationCallback;
                System.Net.ServicePointManager.Expect100Continue = CVariaveisPublicasOriginais.Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = CVariaveisPublicasOriginais.MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = CVariaveisPublicasOriginais.MaxServicePoints;
                System.Net.WebRequest.DefaultWebProxy = CVariaveisPublicasOriginais.DefaultWebProxy;
                // Connector is still set here only when something threw after the client was
                // created and before it was cleared, including a failing Close. Abort then tears
                // the channel down without a graceful close.
                if (Connector != null)
                {
                    Connector.Abort();
                }
            }

            // The counter grows after a success too, but Enviado has already ended the loop by
            // then.
            Tentativa++;
        }

        // Holds the result of the one successful call, or the default value when no call was made.
        return result;
    }

    /// <summary>
    /// Same retry loop as GuardaNFe, but it sends DadosXmlCancelamento through the service
    /// operation GuardaCancelamento. The result type, failure behaviour and default return match
    /// GuardaNFe.
    /// </summary>
    public ResultadoGuardaNFe GuardaNFeCancelamento(string username, string password, DadosXmlCancelamento nfeCancelamento)
    {
        ResultadoGuardaNFe result = default(ResultadoGuardaNFe);
        WSHttpBinding binding = default(WSHttpBinding);
        int Tentativa;
        ReceptorClient Connector = default(ReceptorClient);
        EndpointAddress EndPointAddress = default(EndpointAddress);
        System.TimeSpan time = default(System.TimeSpan);
        bool Enviado = false;			// Identifica que o dado ja foi enviado corretamente ao webservice... atribuindo true ele cancela o loop do while...

        // Fazer loop para reenviar os dados caso ocorra algum erro inesperado...
        Tentativa = 0;
        // Attempts are bounded by m_iQuantidadeTentativas. A zero or negative count skips the loop
        // and returns the default result.
        while (Tentativa < m_iQuantidadeTentativas && !Enviado)
        {
            try
            {
                if (m_bIgnorar_ServerCertificate)
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = Module1.ValidarCertificadoServidor;  // 15/04/2015
                }

                System.Net.ServicePointManager.SecurityProtocol = m_ProtocoloDeSeguranca;
                System.Net.ServicePointManager.Expect100Continue = m_Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = m_MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = m_MaxServicePoints;


                // In dynamic mode nothing is sent, yet the cancellation is reported through the
                // default result as if the loop had finished.
                if (!m_WSDLDinamico)
                {

                    if (m_sProxyServer.Length > 0)
                    {
                        System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(m_sProxyServer, m_iProxyPort);
                        System.Net.WebRequest.DefaultWebProxy.Credentials = new System.Net.NetworkCredential(m_sProxyServer_Usuario, m_sProxyServer_Senha, m_sProxyServer_Dominio);
                    }

                    binding = null;
                    binding = new WSHttpBinding();

                    binding.UseDefaultWebProxy = true;
                    binding.Security.Mode = SecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

                    // The same one-hour ceiling and the same 10000-ticks-per-millisecond
                    // conversion apply as in GuardaNFe.
                    if (m_iTimeOut > 0 && m_iTimeOut <= 3600000)
                    {
                        time = new System.TimeSpan(((long)m_iTimeOut) * 10000);
                        binding.SendTimeout = time;
                        binding.CloseTimeout = time;
                    }

                    EndPointAddress = null;
                    EndPointAddress = new EndpointAddress(m_sURI);
                    Connector = null;
                    Connector = new ReceptorClient(binding, EndPointAddress);

                    // The username and password travel as operation arguments, not as binding
                    // credentials, since the transport sends none.
                    result = Connector.GuardaCancelamento(username, password, nfeCancelamento);

                    Connector.Close();
                    Connector = null;
                }

                Enviado = true;
            }
            // 13/04/2009
            catch (Exception ex)
            {
                // On the last allowed attempt the caught exception goes back to the caller.
                // Otherwise the method pauses one second before retrying.
                if (Tentativa + 1 >= m_iQuantidadeTentativas)
                {
                    throw ex;
                }
                System.Threading.Thread.Sleep(1000);
            }
            finally
            {
                // The restore runs whether this attempt succeeded or threw, so process-wide
                // settings changed above never outlive the attempt.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = CVariaveisPublicasOriginais.RemoteCertificateValidationCallback;
                System.Net.ServicePointManager.Expect100Continue = CVariaveisPublicasOriginais.Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = CVariaveisPublicasOriginais.MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = CVariaveisPublicasOriginais.MaxServicePoints;
                System.Net.WebRequest.DefaultWebProxy = CVariaveisPublicasOriginais.DefaultWebProxy;
                if (Connector != null)
                {
                    Connector.Abort();
                }
            }

            Tentativa++;
        }

        return result;
    }

    /// <summary>
    /// Sends one DadosEvento through ReceptorClient.GuardaEvento with the same retry, timeout and
    /// restore rules as GuardaNFe. It takes no username or password; whatever identifies the caller
    /// must travel inside DadosEvento.
    /// </summary>
    public ResultadoGuardaNFe GuardaEvento(DadosEvento DadosEvento)
    {
        ResultadoGuardaNFe result = default(ResultadoGuardaNFe);
        WSHttpBinding binding = default(WSHttpBinding);
        int Tentativa;
        ReceptorClient Connector = default(ReceptorClient);
        EndpointAddress EndPointAddress = default(EndpointAddress);
        System.TimeSpan time = default(System.TimeSpan);
        bool Enviado = false;			// Identifica que o dado ja foi enviado corretamente ao webservice... atribuindo true ele cancela o loop do while...

        // Fazer loop para reenviar os dados caso ocorra algum erro inesperado...
        Tentativa = 0;
        // A success on any attempt ends the loop early. Only repeated exceptions use up the full
        // attempt count.
        while (Tentativa < m_iQuantidadeTentativas && !Enviado)
        {
            try
            {
                if (m_bIgnorar_ServerCertificate)
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = Module1.ValidarCertificadoServidor;  // 15/04/2015
                }

                System.Net.ServicePointManager.SecurityProtocol = m_ProtocoloDeSeguranca;
                System.Net.ServicePointManager.Expect100Continue = m_Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = m_MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = m_MaxServicePoints;


                if (!m_WSDLDinamico)
                {

                    // Reads m_sProxyServer on every attempt, so a change made between calls takes
                    // effect on the next call.
                    if (m_sProxyServer.Length > 0)
                    {
                        System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(m_sProxyServer, m_iProxyPort);
                        System.Net.WebRequest.DefaultWebProxy.Credentials = new System.Net.NetworkCredential(m_sProxyServer_Usuario, m_sProxyServer_Senha, m_sProxyServer_Dominio);
                    }

                    binding = null;
                    binding = new WSHttpBinding();

                    binding.UseDefaultWebProxy = true;
                    binding.Security.Mode = SecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

                    if (m_iTimeOut > 0 && m_iTimeOut <= 3600000)
                    {
                        time = new System.TimeSpan(((long)m_iTimeOut) * 10000);
                        binding.SendTimeout = time;
                        binding.CloseTimeout = time;
                    }

                    EndPointAddress = null;
                    EndPointAddress = new EndpointAddress(m_sURI);
                    Connector = null;
                    Connector = new ReceptorClient(binding, EndPointAddress);

                    // The result comes straight from the service. This wrapper does not inspect
                    // it, so a service-reported error value is returned rather than retried.
                    result = Connector.GuardaEvento(DadosEvento);

                    Connector.Close();
                    Connector = null;
                }

                Enviado = true;
            }
            // 13/04/2009
            catch (Exception ex)
            {
                // Only exceptions trigger a retry. A call that returns normally is never repeated,
                // whatever result it carries.
                if (Tentativa + 1 >= m_iQuantidadeTentativas)
                {
                    throw ex;
                }
                System.Threading.Thread.Sleep(1000);
            }
            finally
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback = CVariaveisPublicasOriginais.RemoteCertificateValidationCallback;
                System.Net.ServicePointManager.Expect100Continue = CVariaveisPublicasOriginais.Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = CVariaveisPublicasOriginais.MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = CVariaveisPublicasOriginais.MaxServicePoints;
                System.Net.WebRequest.DefaultWebProxy = CVariaveisPublicasOriginais.DefaultWebProxy;
                // Abort runs only for a client left open by a failure, and each retry then builds
                // its own new client.
                if (Connector != null)
                {
                    Connector.Abort();
                }
            }

            Tentativa++;
        }

        return result;
    }

    /// <summary>
    /// Sends one DadosInutilizacao through ReceptorClient.GuardaInutilizacao with the same retry
    /// loop as GuardaNFe. It returns the service result, the default value when nothing was sent,
    /// or throws after the final failed attempt.
    /// </summary>
    public ResultadoGuardaNFe GuardaInutilizacao(DadosInutilizacao DadosInutilizacao)
    {
        ResultadoGuardaNFe result = default(ResultadoGuardaNFe);
        WSHttpBinding binding = default(WSHttpBinding);
        int Tentativa;
        ReceptorClient Connector = default(ReceptorClient);
        EndpointAddress EndPointAddress = default(EndpointAddress);
        System.TimeSpan time = default(System.TimeSpan);
        bool Enviado = false;			// Identifica que o dado ja foi enviado corretamente ao webservice... atribuindo true ele cancela o loop do while...

        // Fazer loop para reenviar os dados caso ocorra algum erro inesperado...
        Tentativa = 0;
        while (Tentativa < m_iQuantidadeTentativas && !Enviado)
        {
            try
            {
                // When the flag is off, the callback in force is whatever the previous finally
                // block restored.
                if (m_bIgnorar_ServerCertificate)
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = Module1.ValidarCertificadoServidor;  // 15/04/2015
                }

                System.Net.ServicePointManager.SecurityProtocol = m_ProtocoloDeSeguranca;
                System.Net.ServicePointManager.Expect100Continue = m_Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = m_MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = m_MaxServicePoints;


                if (!m_WSDLDinamico)
                {

                    if (m_sProxyServer.Length > 0)
                    {
                        System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(m_sProxyServer, m_iProxyPort);
                        System.Net.WebRequest.DefaultWebProxy.Credentials = new System.Net.NetworkCredential(m_sProxyServer_Usuario, m_sProxyServer_Senha, m_sProxyServer_Dominio);
                    }

                    binding = null;
                    binding = new WSHttpBinding();

                    binding.UseDefaultWebProxy = true;
                    binding.Security.Mode = SecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

                    // A zero or negative timeout, or one above 3600000, leaves the binding's
                    // default send and close timeouts untouched.
                    if (m_iTimeOut > 0 && m_iTimeOut <= 3600000)
                    {
                        time = new System.TimeSpan(((long)m_iTimeOut) * 10000);
                        binding.SendTimeout = time;
                        binding.CloseTimeout = time;
                    }

                    EndPointAddress = null;
                    EndPointAddress = new EndpointAddress(m_sURI);
                    Connector = null;
                    Connector = new ReceptorClient(binding, EndPointAddress);

                    // Each attempt sends the same DadosInutilizacao instance; the wrapper never
                    // rebuilds or changes it between retries.
                    result = Connector.GuardaInutilizacao(DadosInutilizacao);

                    Connector.Close();
                    Connector = null;
                }

                Enviado = true;
            }
            // 13/04/2009
            catch (Exception ex)
            {
                // With one attempt configured, 0 + 1 >= 1 is true at once, so the first failure is
                // rethrown with no pause.
                if (Tentativa + 1 >= m_iQuantidadeTentativas)
                {
                    throw ex;
                }
                System.Threading.Thread.Sleep(1000);
            }
            finally
            {
                // Because these settings are global, a concurrent call in another thread can be
                // overwritten here mid-flight; the restore assumes one caller at a time.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = CVariaveisPublicasOriginais.RemoteCertificateValidationCallback;
                System.Net.ServicePointManager.Expect100Continue = CVariaveisPublicasOriginais.Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = CVariaveisPublicasOriginais.MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = CVariaveisPublicasOriginais.MaxServicePoints;
                System.Net.WebRequest.DefaultWebProxy = CVariaveisPublicasOriginais.DefaultWebProxy;
                if (Connector != null)
                {
                    Connector.Abort();
                }
            }

            Tentativa++;
        }

        return result;
    }

    /// <summary>
    /// Requests an audit report with DadosRelatorioAuditoria through
    /// ReceptorClient.RelatorioAuditoriaNFe and returns a ResultadoRelatorioAuditoria. Default
    /// return, retries and rethrow follow GuardaNFe.
    /// </summary>
    public ResultadoRelatorioAuditoria RelatorioAuditoriaNFe(DadosRelatorioAuditoria dados)
    {
        // The starting value is default(ResultadoRelatorioAuditoria), which is what the caller
        // gets in dynamic mode or with no attempts.
        ResultadoRelatorioAuditoria result = default(ResultadoRelatorioAuditoria);
        WSHttpBinding binding = default(WSHttpBinding);
        int Tentativa;
        ReceptorClient Connector = default(ReceptorClient);
        EndpointAddress EndPointAddress = default(EndpointAddress);
        System.TimeSpan time = default(System.TimeSpan);
        bool Enviado = false;			// Identifica que o dado ja foi enviado corretamente ao webservice... atribuindo true ele cancela o loop do while...

        // Fazer loop para reenviar os dados caso ocorra algum erro inesperado...
        Tentativa = 0;
        while (Tentativa < m_iQuantidadeTentativas && !Enviado)
        {
            try
            {
                if (m_bIgnorar_ServerCertificate)
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = Module1.ValidarCertificadoServidor;  // 15/04/2015
                }
                System.Net.ServicePointManager.SecurityProtocol = m_ProtocoloDeSeguranca;
                System.Net.ServicePointManager.Expect100Continue = m_Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = m_MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = m_MaxServicePoints;


                // The dynamic-mode skip applies here as well, returning the default report result
                // without contacting the service.
                if (!m_WSDLDinamico)
                {

                    if (m_sProxyServer.Length > 0)
                    {
                        System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(m_sProxyServer, m_iProxyPort);
                        System.Net.WebRequest.DefaultWebProxy.Credentials = new System.Net.NetworkCredential(m_sProxyServer_Usuario, m_sProxyServer_Senha, m_sProxyServer_Dominio);
                    }

                    binding = null;
                    binding = new WSHttpBinding();

                    binding.UseDefaultWebProxy = true;
                    binding.Security.Mode = SecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

                    if (m_iTimeOut > 0 && m_iTimeOut <= 3600000)
                    {
                        time = new System.TimeSpan(((long)m_iTimeOut) * 10000);
                        binding.SendTimeout = time;
                        binding.CloseTimeout = time;
                    }

                    EndPointAddress = null;
                    EndPointAddress = new EndpointAddress(m_sURI);
                    Connector = null;
                    Connector = new ReceptorClient(binding, EndPointAddress);

                    // Only the report call is retried on failure; any processing of the returned
                    // report is left to the caller.
                    result = Connector.RelatorioAuditoriaNFe(dados);

                    Connector.Close();
                    Connector = null;
                }

                Enviado = true;
            }
            // 13/04/2009
            catch (Exception ex)
            {
                // The last exception propagates unchanged to the caller after the finally block
                // has restored the global settings.
                if (Tentativa + 1 >= m_iQuantidadeTentativas)
                {
                    throw ex;
                }
                System.Threading.Thread.Sleep(1000);
            }
            finally
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback = CVariaveisPublicasOriginais.RemoteCertificateValidationCallback;
                System.Net.ServicePointManager.Expect100Continue = CVariaveisPublicasOriginais.Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = CVariaveisPublicasOriginais.MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = CVariaveisPublicasOriginais.MaxServicePoints;
                System.Net.WebRequest.DefaultWebProxy = CVariaveisPublicasOriginais.DefaultWebProxy;
                if (Connector != null)
                {
                    Connector.Abort();
                }
            }

            Tentativa++;
        }

        return result;
    }

    /// <summary>
    /// Same as RelatorioAuditoriaNFe, but it passes iPart unchanged to RelatorioAuditoriaNFePart so
    /// the service can return one part of the report. No range check on iPart is made here; any
    /// invalid value is for the service to reject.
    /// </summary>
    public ResultadoRelatorioAuditoria RelatorioAuditoriaNFePart(DadosRelatorioAuditoria dados, int iPart)
    {
        ResultadoRelatorioAuditoria result = default(ResultadoRelatorioAuditoria);
        WSHttpBinding binding = default(WSHttpBinding);
        int Tentativa;
        ReceptorClient Connector = default(ReceptorClient);
        EndpointAddress EndPointAddress = default(EndpointAddress);
        System.TimeSpan time = default(System.TimeSpan);
        bool Enviado = false;			// Identifica que o dado ja foi enviado corretamente ao webservice... atribuindo true ele cancela o loop do while...

        // Fazer loop para reenviar os dados caso ocorra algum erro inesperado...
        Tentativa = 0;
        // Each part request gets its own full set of attempts, so fetching several parts repeats
        // the retry budget for every part.
        while (Tentativa < m_iQuantidadeTentativas && !Enviado)
        {
            try
            {
                if (m_bIgnorar_ServerCertificate)
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = Module1.ValidarCertificadoServidor;  // 15/04/2015
                }

                System.Net.ServicePointManager.SecurityProtocol = m_ProtocoloDeSeguranca;
                System.Net.ServicePointManager.Expect100Continue = m_Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = m_MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = m_MaxServicePoints;


                if (!m_WSDLDinamico)
                {

                    if (m_sProxyServer.Length > 0)
                    {
                        System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(m_sProxyServer, m_iProxyPort);
                        System.Net.WebRequest.DefaultWebProxy.Credentials = new System.Net.NetworkCredential(m_sProxyServer_Usuario, m_sProxyServer_Senha, m_sProxyServer_Dominio);
                    }

                    binding = null;
                    binding = new WSHttpBinding();

                    binding.UseDefaultWebProxy = true;
                    binding.Security.Mode = SecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

                    if (m_iTimeOut > 0 && m_iTimeOut <= 3600000)
                    {
                        time = new System.TimeSpan(((long)m_iTimeOut) * 10000);
                        binding.SendTimeout = time;
                        binding.CloseTimeout = time;
                    }

                    EndPointAddress = null;
                    EndPointAddress = new EndpointAddress(m_sURI);
                    Connector = null;
                    Connector = new ReceptorClient(binding, EndPointAddress);

                    // The same dados and iPart are sent again on each retry.
                    result = Connector.RelatorioAuditoriaNFePart(dados, iPart);

                    Connector.Close();
                    Connector = null;
                }

                Enviado = true;
            }
            // 13/04/2009
            catch (Exception ex)
            {
                // A failure before the final attempt leads to a one-second pause and a fresh
                // connection.
                if (Tentativa + 1 >= m_iQuantidadeTentativas)
                {
                    throw ex;
                }
                System.Threading.Thread.Sleep(1000);
            }
            finally
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback = CVariaveisPublicasOriginais.RemoteCertificateValidationCallback;
                System.Net.ServicePointManager.Expect100Continue = CVariaveisPublicasOriginais.Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = CVariaveisPublicasOriginais.MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = CVariaveisPublicasOriginais.MaxServicePoints;
                System.Net.WebRequest.DefaultWebProxy = CVariaveisPublicasOriginais.DefaultWebProxy;
                // The client is aborted only when it was not already closed and cleared.
                if (Connector != null)
                {
                    Connector.Abort();
                }
            }

            Tentativa++;
        }

        return result;
    }

    /// <summary>
    /// Checks login data through ReceptorClient.ValidaLogin. The service's output is written back
    /// into Saida, and its status is returned.
    /// </summary>
    public ResultadoGuardaNFe ValidaLogin(DadosValidacaoEntrada Entrada, ref DadosValidacaoSaida Saida)
    {
        // This method starts from ResultadoGuardaNFe.Erro instead of the default value, so dynamic
        // mode or a zero attempt count reports an error and leaves Saida as passed in.
        ResultadoGuardaNFe result = ResultadoGuardaNFe.Erro;
        WSHttpBinding binding = default(WSHttpBinding);
        int Tentativa;
        ReceptorClient Connector = default(ReceptorClient);
        EndpointAddress EndPointAddress = default(EndpointAddress);
        System.TimeSpan time = default(System.TimeSpan);
        bool Enviado = false;			// Identifica que o dado ja foi enviado corretamente ao webservice... atribuindo true ele cancela o loop do while...

        // Fazer loop para reenviar os dados caso ocorra algum erro inesperado...
        Tentativa = 0;
        while (Tentativa < m_iQuantidadeTentativas && !Enviado)
        {
            try
            {
                if (m_bIgnorar_ServerCertificate)
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = Module1.ValidarCertificadoServidor;  // 15/04/2015
                }
                System.Net.ServicePointManager.SecurityProtocol = m_ProtocoloDeSeguranca;
                System.Net.ServicePointManager.Expect100Continue = m_Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = m_MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = m_MaxServicePoints;


                // When m_WSDLDinamico is true, no login check happens and the Erro set above is
                // returned.
                if (!m_WSDLDinamico)
                {

                    if (m_sProxyServer.Length > 0)
                    {
                        System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(m_sProxyServer, m_iProxyPort);
                        System.Net.WebRequest.DefaultWebProxy.Credentials = new System.Net.NetworkCredential(m_sProxyServer_Usuario, m_sProxyServer_Senha, m_sProxyServer_Dominio);
                    }

                    binding = null;
                    binding = new WSHttpBinding();

                    binding.UseDefaultWebProxy = true;
                    binding.Security.Mode = SecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

                    if (m_iTimeOut > 0 && m_iTimeOut <= 3600000)
                    {
                        time = new System.TimeSpan(((long)m_iTimeOut) * 10000);
                        binding.SendTimeout = time;
                        binding.CloseTimeout = time;
                    }

                    EndPointAddress = null;
                    EndPointAddress = new EndpointAddress(m_sURI);
                    Connector = null;
                    Connector = new ReceptorClient(binding, EndPointAddress);

                    // Saida is passed by ref, so the caller sees the service's output only after
                    // this call returns normally.
                    result = Connector.ValidaLogin(Entrada, ref Saida);

                    Connector.Close();
                    Connector = null;
                }

                Enviado = true;
            }
            // 13/04/2009
            catch (Exception ex)
            {
                if (Tentativa + 1 >= m_iQuantidadeTentativas)
                {
                    throw ex;
                }
                // Login retries wait only 100 ms between attempts, against one second in the other
                // methods, so a failing login check uses up its attempts faster.
                System.Threading.Thread.Sleep(100);
            }
            finally
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback = CVariaveisPublicasOriginais.RemoteCertificateValidationCallback;
                System.Net.ServicePointManager.Expect100Continue = CVariaveisPublicasOriginais.Expect100Continue;
                System.Net.ServicePointManager.MaxServicePointIdleTime = CVariaveisPublicasOriginais.MaxServicePointIdleTime;
                System.Net.ServicePointManager.MaxServicePoints = CVariaveisPublicasOriginais.MaxServicePoints;
                System.Net.WebRequest.DefaultWebProxy = CVariaveisPublicasOriginais.DefaultWebProxy;
                // Abort releases a client left open by a failed login call before the next attempt
                // creates a new one.
                if (Connector != null)
                {
                    Connector.Abort();
                }
            }

            Tentativa++;
        }

        return result;
    }

    /// <summary>
    /// Follows the standard dispose pattern. With disposing true, Finalizar runs inside try so that
    /// base.Dispose(true) still runs if it throws. With false, only the base cleanup runs.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                Finalizar();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
        {
            // This path is taken from finalization, so the class does no work of its own here and
            // hands straight to the base.
            base.Dispose(false);
        }
    }
}//  FIM CLASS

/*
 * Stores a set of networking settings in static fields; their types and names match the
 * process-wide System.Net settings for certificate validation, Expect100Continue, service points
 * and the default proxy. The properties only store and return values. Nothing here reads or
 * applies the live settings, so callers decide when to capture them and when to put them back.
 */
using System;
using System.EnterpriseServices;
using System.ServiceModel;
using System.Windows.Forms;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace RENLELIO
{
    /// Variáveis Públicas da NFe mantidas em uma classe adequada para armazenar as variáveis originais.
    internal class CVariaveisPublicasOriginais : IDisposable
    {
        /// <summary>
        /// The fields are static, so there is one set of values per application domain, shared by
        /// all instances.
        /// </summary>
        private static RemoteCertificateValidationCallback m_RemoteCertificateValidationCallback;
        private static bool m_Expect100Continue;
        /// <summary>
        /// The value stays zero until a caller assigns it; the starting values are the field
        /// defaults, not the current System.Net values.
        /// </summary>
        private static int m_MaxServicePointIdleTime;
        private static int m_MaxServicePoints;
        private static IWebProxy m_DefaultWebProxy;

        public static RemoteCertificateValidationCallback RemoteCertificateValidationCallback
        {
            get { return m_RemoteCertificateValidationCallback; }
            set { m_RemoteCertificateValidationCallback = value; }
        }

        public static bool Expect100Continue
        {
            get { return m_Expect100Continue; }
            set { m_Expect100Continue = value; }
        }

        public static int MaxServicePointIdleTime
        {
            get { return m_MaxServicePointIdleTime; }
            set { m_MaxServicePointIdleTime = value; }
        }

        public static int MaxServicePoints
        {
            get { return m_MaxServicePoints; }
            set { m_MaxServicePoints = value; }
        }

        public static IWebProxy DefaultWebProxy
        {
            get { return m_DefaultWebProxy; }
            set { m_DefaultWebProxy = value; }
        }

        /// <summary>
        /// Nothing is released, and the static values stay as they are, so disposing an instance
        /// does not clear what was stored.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // no managed resources to clean up
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);  // prevent double-Dispose
        }
    }
}

using System;
using System.EnterpriseServices;
using System.ServiceModel;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Tratamento para liberar a alocação de ptr em final block (unwind semantics) e evitar "vazamento de memória"
/// </summary>
internal class WriterHandle : IDisposable
{
    private NoNamespaceXmlTextWriter m_handle;

    public WriterHandle(NoNamespaceXmlTextWriter writer)
    {
        m_handle = writer;
    }

    /// <summary>
    /// A null writer is skipped, so a handle built with null disposes without error.
    /// </summary>
    protected virtual void Dispose(Boolean disposing)
    {
        if (disposing)
        {
            // Disposing the writer closes its StringWriter; the StringBuilder it wrote to stays
            // readable.
            IDisposable writer = m_handle;
            if (writer != null)
            {
                writer.Dispose();
            };
        }
    }

    private bool valid()
    {
        return m_handle != null ? true : false;
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);  // prevent double-Dispose
    }
}

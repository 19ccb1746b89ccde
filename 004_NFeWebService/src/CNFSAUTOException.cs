using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data.Sql;
using System.EnterpriseServices;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Inibe uma exception por erro de negócio nas rotinas NF-e
/// </summary>
internal class CNFSAUTOException : Exception, IDisposable
{
    /// <summary>
    /// Exception por erro de negócio nas rotinas NF-e.
    /// Alimentará a mensagem de erro posteriormente no Visual Basic como Err.Description.
    /// O HRESULT será E_ABORT = 0x80004004L
    /// </summary>
    /// <param name="descricao">Mensagem de erro para o usuário</param>
    public CNFSAUTOException(string descricao)
        : base(descricao)
    {
        // 0x80004004 is above int.MaxValue, so the cast needs unchecked; the stored value is
        // -2147467260.
        HResult = unchecked((int)0x80004004L); //Operation aborted
    }

    /// <summary>
    /// Exception por erro de negócio nas rotinas NF-e.
    /// Alimentará a mensagem de erro posteriormente no Visual Basic como Err.Description
    /// </summary>
    /// <param name="descricao">Mensagem de erro para o usuário</param>
    /// <param name="hr">Valor que será retornado em Err.Number</param>
    public CNFSAUTOException(string descricao, int hr) : base(descricao)
    {
        // The code is stored as given, with no check that it is a failure code.
        HResult = hr;
    }

    protected virtual void Dispose(Boolean disposing)
    {
        if (disposing)
        {
            // no managed resources to clean up
        }
    }

    /// <summary>
    /// Returns the code set by either constructor through a plain public method.
    /// </summary>
    public int GetHRESULT()
    {
        return HResult;
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);  // prevent double-Dispose
    }
}

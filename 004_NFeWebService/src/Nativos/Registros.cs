// Declarations of native types of the original mixed-mode DLL whose native half is not in the
// repository: the managed code only points at them. Sizes are those that the code's offsets imply (x86).
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 1520)]
internal unsafe struct tagREG_CTECONSULTACT_RET_RETCANCCTE_NFSNFEPS { }
internal unsafe struct tagREG_EVENTOCT_DETEVENTO_CCE_NFSNFEPS { }
[StructLayout(LayoutKind.Explicit, Size = 550)]
internal unsafe struct tagREG_EVENTOCT_DETEVENTO_CCE_INFCORRECAO_NFSNFEPS { }
[StructLayout(LayoutKind.Explicit, Size = 5252)]
internal unsafe struct tagREG_GERADANFE_NFSNFEPS { }
internal unsafe struct tagREG_GERADANFE_NFE_NFSNFEPS { }
internal unsafe struct tagREG_MESTRE_ARRAY_WEBSERVICE_NFSNFEPS { }
[StructLayout(LayoutKind.Explicit, Size = 1206)]
internal unsafe struct tagREG_MESTRE_WEBSERVICE_NFSNFEPS { }
[StructLayout(LayoutKind.Explicit, Size = 1202)]
internal unsafe struct tagREG_MESTRE_WEBSERVICE_UF_NFSNFEPS { }
[StructLayout(LayoutKind.Explicit, Size = 1520)]
internal unsafe struct tagREG_NFECONSULTANF_RET_RETCANCNFE_NFSNFEPS { }
[StructLayout(LayoutKind.Explicit, Size = 1801)]
internal unsafe struct tagREG_NFEDPEC_RECEPCAO_RESUMONFE_NFSNFEPS { }
[StructLayout(LayoutKind.Explicit, Size = 2700)]
internal unsafe struct tagREG_NFE_DIRETORIOS_NFSNFEPS { }
internal unsafe struct tagREG_NFE_MESTRENFE_CONTINGENCIA_NFSNFEPS { }
[StructLayout(LayoutKind.Explicit, Size = 800)]
internal unsafe struct tagREG_NFE_MESTRENFE_DESTINATARIOS_NFSNFEPS { }
[StructLayout(LayoutKind.Explicit, Size = 5295)]
internal unsafe struct tagREG_NFE_MESTRENFE_FILIAL_NFSNFEPS { }
[StructLayout(LayoutKind.Explicit, Size = 3101)]
public unsafe struct tagREG_NFE_MESTRE_NFSNFEPS { }
[StructLayout(LayoutKind.Explicit, Size = 2700)]
internal unsafe struct tagREG_RAIZ_DIRETORIOS_NFSNFEPS { }
[StructLayout(LayoutKind.Explicit, Size = 512)]
internal unsafe struct tagREG_DF_CERTIFICADO_INFOPS { }
[StructLayout(LayoutKind.Explicit, Size = 12)]
internal unsafe struct tagREG_NFE_MONTADOCUMENTO_DOCUMENTOPS { }
[StructLayout(LayoutKind.Explicit, Size = 58)]
internal unsafe struct tagREG_NFSE_RPSPS { }
[StructLayout(LayoutKind.Explicit, Size = 4682)]
internal unsafe struct tagREG_NOTA_FISCALPS { }
[StructLayout(LayoutKind.Explicit, Size = 32)]
internal unsafe struct tagREG_RATEIO_CONTAS_EMPRESARIAIS_NF { }
[StructLayout(LayoutKind.Explicit, Size = 11)]
internal unsafe struct tagREG_STATUS_NFSE_CONTROLE { }
[StructLayout(LayoutKind.Explicit, Size = 3728)]
internal unsafe struct tagREG_STATUS_NFSE_NFPS { }

/// <summary>
/// A service's call settings as the host hands them in (managed, passed by reference). Module1's
/// CriarChamaWebServiceParam gives the fields these meanings: bForceSoap12 = ignore the server
/// certificate, bUsarComplementoSSL = Expect100Continue, sServicoSEFAZ = PFX password, ulVersao =
/// timeout in ms, sCidadeUF/sCidade/sUF/sProxy = proxy host/user/password/domain, ulTimeOut = retries
/// (the flags count only when exactly 1).
/// </summary>
internal struct tagREG_REG_WSDL_CFG_NFSNFEPS
{
    public sbyte bUsarComplementoSSL;
    public sbyte bForceSoap12;
    public string sServicoSEFAZ;
    public string sCidadeUF;
    public string sCidade;
    public string sUF;
    public string sProxy;
    public uint ulVersao;
    public uint ulProxyPort;
    public uint ulTimeOut;
}

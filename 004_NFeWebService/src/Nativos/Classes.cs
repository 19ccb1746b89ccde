// Declarations of native types of the original mixed-mode DLL whose native half is not in the
// repository: the managed code only points at them. Sizes are those that the code's offsets imply (x86).
using System.Runtime.InteropServices;

/// <summary>
/// In C#, a struct with no fields and no explicit size has sizeof 1, so a value of it matches no
/// native size. Such types make sense only as pointer targets that keep one native class's pointer
/// type distinct from another's.
/// </summary>
internal unsafe struct CNFeWKBase { }
/// <summary>
/// With Explicit layout and a Size but no fields, sizeof reports 12296, so pointer stepping and
/// by-value copies move exactly that many bytes. CWKPortalArmazenamento below has the same size.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 12296)]
internal unsafe struct CDistribuicaoNFeServico { }
[StructLayout(LayoutKind.Explicit, Size = 9564)]
internal unsafe struct CImpressaoNFeServico { }
[StructLayout(LayoutKind.Explicit, Size = 12296)]
internal unsafe struct CWKPortalArmazenamento { }
internal unsafe struct CAutoRun { }
internal unsafe struct CAutoFreeNFeMestre { }
[StructLayout(LayoutKind.Explicit, Size = 36)]
internal unsafe struct CGeradorRel { }
internal unsafe struct CGeradorRelCCe { }
internal unsafe struct CGeradorRelDANFE { }
[StructLayout(LayoutKind.Explicit, Size = 8)]
internal unsafe struct CGeradorRelDANFECampoItem { }
internal unsafe struct CGerenciadorNFSe { }
internal unsafe struct CGerenciadorConexoesNFSe { }
internal unsafe struct CNFECertificados { }
internal unsafe struct CNFLNFeApp { }
internal unsafe struct CWinApp { }
internal unsafe struct CWKSmtpDados { }
internal unsafe struct CWKDFCLay { }
internal unsafe struct CWKDma { }
internal unsafe struct CWKDmaUSHORT { }
internal unsafe struct CWKMa { }
internal unsafe struct CWKMaUSHORT { }
internal unsafe struct REG_WKDMA { }
internal unsafe struct IWKCN_Filial { }
internal unsafe struct CWKInicializador { }
internal unsafe struct CNFeParametrosNFSDWS { }
internal unsafe struct CONFIGURACOES_COMERCIAIS_NFSNFEPS { }
internal unsafe struct CONFIG_CORP_FRANQ_RETAG_TELEMKT_NFSNFEPS { }
internal unsafe struct DADOS_PLANORETAG_NFSNFEPS { }
[StructLayout(LayoutKind.Explicit, Size = 480)]
internal unsafe struct _RegCFRT { }
/// <summary>
/// 3214 is not a multiple of 4, so in an array of these records each element starts 3214 bytes
/// after the previous one with no padding; element 2, for example, starts at byte 6428.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 3214)]
internal unsafe struct _RegGeral { }

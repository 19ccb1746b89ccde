using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Members of the native half of the original mixed-mode DLL, which is not in the repository: the MFC/ATL
/// template instances (CArray::SetSize, CString), the native class members (constructors, connection
/// map, DANFE layout, monitor loop) and the C++/CLI start-up glue. They are declared so that the code
/// that calls them compiles; that code reads native memory at x86 offsets and does not run here
/// (a call ends in DllNotFoundException).
/// </summary>
internal unsafe partial class Module1
{
	private const string NativoNFLNFe = "NFLNFe.Nativo.dll";

	internal static int bum;
	internal static int bun;
	internal static int bvd;
	internal static int bzf;
	internal static bool bzn;
	internal static bool bzo;
	internal static bool bzp;
	internal static uint __native_dllmain_reason = 0xFFFFFFFF;
	internal static uint __native_vcclrit_reason = 0xFFFFFFFF;
	internal static __enative_startup_state __native_startup_state;

	internal enum __enative_startup_state
	{
		__uninitialized,
		__initializing,
		__initialized
	}

	[DllImport(NativoNFLNFe, EntryPoint = "cdb")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void cdb(bs* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dcf")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dcf(cy* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "duo")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void duo(dy* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dvi")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dvi(eb* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dvl")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dvl(ec* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dvt")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dvt(ee* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dxy")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dxy(dz* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dxz")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dxz(ea* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyb")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dyb(ed* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyc")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dyc(eg* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dye")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dye(eh* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyg")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dyg(ej* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyj")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dyj(ek* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyl")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dyl(el* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyn")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dyn(em* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyp")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dyp(en* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyx")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dyx(dx* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "ebr")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ebr(fx* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "egh")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void egh(hf* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "ejj")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ejj(hu* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "enz")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void enz(CDumbContainer3* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "eot")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void eot(CDumbContainer2* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "epa")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void epa(CDumbContainer5* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyh")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dyh(ej* c, int nIndex, tagREG_NFEDPEC_RECEPCAO_RET_NFSNFEPS newElement);

	[DllImport(NativoNFLNFe, EntryPoint = "dyq")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void dyq(en* c, int nIndex, tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS newElement);

	[DllImport(NativoNFLNFe, EntryPoint = "ewz")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* ewz(ATL.bm* c);

	[DllImport(NativoNFLNFe, EntryPoint = "ewy")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int ewy(ATL.bm* c);

	[DllImport(NativoNFLNFe, EntryPoint = "exb")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int exb(ATL.bm* c, int iChar);

	[DllImport(NativoNFLNFe, EntryPoint = "exc")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern bool exc(ATL.bm* c);

	[DllImport(NativoNFLNFe, EntryPoint = "fkw")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void fkw(ATL.bm* c);

	[DllImport(NativoNFLNFe, EntryPoint = "ewg")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ewg(ATL.u* c, ATL.u* strSrc);

	[DllImport(NativoNFLNFe, EntryPoint = "ewg")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ewg(ATL.u* c, sbyte* pszSrc);

	[DllImport(NativoNFLNFe, EntryPoint = "ewm")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ewm(ATL.u* c);

	[DllImport(NativoNFLNFe, EntryPoint = "eyj")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int eyj(ATL.u* c, sbyte* psz);

	[DllImport(NativoNFLNFe, EntryPoint = "eyd")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void eyd(CArchive* ar, ATL.u* pElements, int nCount);

	[DllImport(NativoNFLNFe, EntryPoint = "ewe")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ewe(void* p);

	[DllImport(NativoNFLNFe, EntryPoint = "fgd")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void fgd(void* p);

	[DllImport(NativoNFLNFe, EntryPoint = "eca")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int eca(CGerenciadorConexoesNFSe* c);

	[DllImport(NativoNFLNFe, EntryPoint = "ebz")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ebz(CGerenciadorConexoesNFSe* c);

	[DllImport(NativoNFLNFe, EntryPoint = "ecb")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CConexaoNFSe* ecb(CGerenciadorConexoesNFSe* c, CCodigoMunicipioIBGE.CodigoMunicipioIBGE key);

	[DllImport(NativoNFLNFe, EntryPoint = "edb")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CConexaoNFSe** edb(gc* c, CCodigoMunicipioIBGE.CodigoMunicipioIBGE key);

	[DllImport(NativoNFLNFe, EntryPoint = "eea")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void eea(CNFECertificados* c, gl* lista);

	[DllImport(NativoNFLNFe, EntryPoint = "eeb")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void eeb(CNFECertificados* c, gm* lista);

	[DllImport(NativoNFLNFe, EntryPoint = "exe")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void exe(CWKInicializador* c, CWKInicializador* e);

	[DllImport(NativoNFLNFe, EntryPoint = "fjf")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void fjf(CWKDmaUSHORT* c, ushort iDia, ushort iMes, ushort iAno);

	[DllImport(NativoNFLNFe, EntryPoint = "fkg")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void fkg(CWinApp* c);

	[DllImport(NativoNFLNFe, EntryPoint = "fkh")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void fkh(CWinApp* c);

	[DllImport(NativoNFLNFe, EntryPoint = "ezh")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int ezh(CWKDFCLay* c, ushort iCodigo);

	[DllImport(NativoNFLNFe, EntryPoint = "ezg")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ezg(CWKDFCLay* c, ushort iCodigo, sbyte* pPeloValor);

	[DllImport(NativoNFLNFe, EntryPoint = "fig")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int fig(CAutoRun* c);

	[DllImport(NativoNFLNFe, EntryPoint = "fif")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int fif(CAutoRun* c);

	[DllImport(NativoNFLNFe, EntryPoint = "fie")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int fie(CAutoRun* c, bool* bContinuarExecutando);

	[DllImport(NativoNFLNFe, EntryPoint = "ejv")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CDistribuicaoNFeServico* ejv(CDistribuicaoNFeServico* c);

	[DllImport(NativoNFLNFe, EntryPoint = "epy")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CImpressaoNFeServico* epy(CImpressaoNFeServico* c);

	[DllImport(NativoNFLNFe, EntryPoint = "ekr")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CEmissaoNFeServico* ekr(CEmissaoNFeServico* c);

	[DllImport(NativoNFLNFe, EntryPoint = "eez")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CWKPortalArmazenamento* eez(CWKPortalArmazenamento* c);

	[DllImport(NativoNFLNFe, EntryPoint = "cwt")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CConexaoGNRE* cwt(CConexaoGNRE* c);

	[DllImport(NativoNFLNFe, EntryPoint = "new")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* @new(uint size);

	[DllImport(NativoNFLNFe, EntryPoint = "___CxxCallUnwindDelDtor")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ___CxxCallUnwindDelDtor(delegate*<void*, void> pDtor, void* pThis);

	[DllImport(NativoNFLNFe, EntryPoint = "delete")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void delete(void* p);

	[DllImport(NativoNFLNFe, EntryPoint = "AfxIsModuleDll")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int AfxIsModuleDll();

	[DllImport(NativoNFLNFe, EntryPoint = "AfxGetInstanceHandleHelper")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern HINSTANCE__* AfxGetInstanceHandleHelper();

	[DllImport(NativoNFLNFe, EntryPoint = "InternalDllMain")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int InternalDllMain(HINSTANCE__* hInstance, int dwReason, int lpReserved);

	[DllImport(NativoNFLNFe, EntryPoint = "RawDllMain")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int RawDllMain(int hInstance, int dwReason, int lpReserved);

	[DllImport(NativoNFLNFe, EntryPoint = "_atexit_m")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int _atexit_m(delegate*<void> func);

	[DllImport(NativoNFLNFe, EntryPoint = "etf")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void etf();

	[DllImport(NativoNFLNFe, EntryPoint = "eui")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern bool eui();

	[DllImport(NativoNFLNFe, EntryPoint = "euj")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern bool euj();

	[DllImport(NativoNFLNFe, EntryPoint = "AfxThrowOleException")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void AfxThrowOleException(int sc);

	[DllImport(NativoNFLNFe, EntryPoint = "RELEASE_REG_NFE_MESTRE_NFSNFEPS")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void RELEASE_REG_NFE_MESTRE_NFSNFEPS(tagREG_NFE_MESTRE_NFSNFEPS* pReg);

	[DllImport(NativoNFLNFe, EntryPoint = "eag")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void eag(CGeradorRelCCe* c, tagREG_GERADANFE_NFE_NFSNFEPS* pRegNFe, tagREG_EVENTONF_PROCEVENTONFE_NFSNFEPS* pRegEvento, sbyte* sLayout, sbyte* sImpressora, sbyte* sArquivo, int iTipoArquivo, int iCopias, int iBandeja, int iPreVisualizar);
}

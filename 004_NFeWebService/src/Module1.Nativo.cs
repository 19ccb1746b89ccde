/*
 * Declares the managed entry points into NFLNFe.Nativo.dll and the static fields for start-up
 * bookkeeping. Every import is bound by name to the constant below and carries
 * SuppressUnmanagedCodeSecurity. The imports cover array resizing, string operations, memory
 * release, the connection map, object constructors, application lifecycle and report output.
 * Callers pass raw pointers to structures they already hold, so the native side reads and writes
 * that memory directly. Overloads that share a name are told apart only by the pointer type of
 * their first argument.
 */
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
	/// <summary>
	/// Every DllImport below resolves against this library name, so changing it retargets all of
	/// them at once.
	/// </summary>
	private const string NativoNFLNFe = "NFLNFe.Nativo.dll";

	/// <summary>
	/// These four counters are process-wide statics that start at the C# default of zero. Any code
	/// that reads them sees the values written by every other caller.
	/// </summary>
	internal static int IntervaloEspera;
	internal static int InicioIntervalo;
	internal static int InicioContagemTempo;
	internal static int ContadorGlobal;
	/// <summary>
	/// These three flags start as false, the C# default.
	/// </summary>
	internal static bool InitializedPerProcess;
	internal static bool NeedsUninitialization;
	internal static bool InitializedNative;
	/// <summary>
	/// Starts at 0xFFFFFFFF (uint.MaxValue) rather than zero, so it cannot be mistaken for a reason
	/// value of zero.
	/// </summary>
	internal static uint __native_dllmain_reason = 0xFFFFFFFF;
	internal static uint __native_vcclrit_reason = 0xFFFFFFFF;
	/// <summary>
	/// Defaults to __uninitialized, because that is the enum member with value 0.
	/// </summary>
	internal static __enative_startup_state __native_startup_state;

	/// <summary>
	/// The members have the values 0, 1 and 2, in the order listed.
	/// </summary>
	internal enum __enative_startup_state
	{
		__uninitialized,
		__initializing,
		__initialized
	}

	/// <summary>
	/// One DefinirTamanho overload exists per array type, and each is bound to its own export. C#
	/// overload resolution picks the export from the pointer type of c. A pointer cast to another
	/// array type therefore calls a routine built for a different layout.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "cdb")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayNFSeRps* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dcf")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayChar* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "duo")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayMestreWebService* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dvi")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayMestreWebService3* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dvl")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayMestreWebServiceUF2* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dvt")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayMestreWebServiceUF3* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dxy")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayMestreWebService2* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dxz")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayMestreWebServiceUF* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyb")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayByte* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyc")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayProtNFe* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dye")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayRetCancNFe* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyg")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayRetDPEC* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyj")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayInfCorrecaoCTe* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyl")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayProtCTe* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyn")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayRetCancCTe* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyp")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayInfCad* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "dyx")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayCString* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "ebr")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayCampoItem* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "egh")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayInt* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "ejj")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CArrayDestinatarios* c, int nNewSize, int nGrowBy);

	/// <summary>
	/// The container overloads follow the same pattern as the array overloads: the pointer type
	/// alone selects the export.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "enz")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CDumbContainer3* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "eot")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CDumbContainer2* c, int nNewSize, int nGrowBy);

	[DllImport(NativoNFLNFe, EntryPoint = "epa")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirTamanho(CDumbContainer5* c, int nNewSize, int nGrowBy);

	/// <summary>
	/// The record is passed by value, so the whole structure is copied into the native call.
	/// Changes the callee makes to its copy are not seen by the caller.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "dyh")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirElemento(CArrayRetDPEC* c, int nIndex, tagREG_NFEDPEC_RECEPCAO_RET_NFSNFEPS newElement);

	[DllImport(NativoNFLNFe, EntryPoint = "dyq")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirElemento(CArrayInfCad* c, int nIndex, tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS newElement);

	/// <summary>
	/// Returns a pointer into native memory. Reading it with new string(sbyte*) copies bytes up to
	/// the first zero byte into a managed string.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "ewz")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern sbyte* ObterTexto(ATL.CSimpleString* c);

	[DllImport(NativoNFLNFe, EntryPoint = "ewy")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int ObterComprimento(ATL.CSimpleString* c);

	[DllImport(NativoNFLNFe, EntryPoint = "exb")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int ObterCaractere(ATL.CSimpleString* c, int iChar);

	/// <summary>
	/// The bool return is marshalled by default as a 4-byte Win32 BOOL, where any non-zero value
	/// reads as true.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "exc")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern bool EstaVazio(ATL.CSimpleString* c);

	[DllImport(NativoNFLNFe, EntryPoint = "fkw")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Esvaziar(ATL.CSimpleString* c);

	/// <summary>
	/// This overload and the next both bind to the export ewg. The native routine receives a
	/// pointer either way: a CString here, a zero-terminated byte string in the next.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "ewg")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Atribuir(ATL.CString* c, ATL.CString* strSrc);

	[DllImport(NativoNFLNFe, EntryPoint = "ewg")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Atribuir(ATL.CString* c, sbyte* pszSrc);

	[DllImport(NativoNFLNFe, EntryPoint = "ewm")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DestruirCString(ATL.CString* c);

	[DllImport(NativoNFLNFe, EntryPoint = "eyj")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int Comparar(ATL.CString* c, sbyte* psz);

	/// <summary>
	/// Passes nCount elements starting at pElements. The caller must make sure that many CString
	/// objects lie in contiguous memory there.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "eyd")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void SerializarElementos(CArchive* ar, ATL.CString* pElements, int nCount);

	[DllImport(NativoNFLNFe, EntryPoint = "ewe")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void LiberarMemoria(void* p);

	[DllImport(NativoNFLNFe, EntryPoint = "fgd")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void LiberarCadeiaBlocos(void* p);

	[DllImport(NativoNFLNFe, EntryPoint = "eca")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int InicializarConexoes(CGerenciadorConexoesNFSe* c);

	[DllImport(NativoNFLNFe, EntryPoint = "ebz")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void LiberarConexoes(CGerenciadorConexoesNFSe* c);

	/// <summary>
	/// The key is passed by value. The result is a connection pointer for that IBGE city code.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "ecb")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CConexaoNFSe* ObterConexao(CGerenciadorConexoesNFSe* c, CCodigoMunicipioIBGE.CodigoMunicipioIBGE key);

	/// <summary>
	/// Returns the address of the map's slot rather than the connection itself, so the caller
	/// dereferences once more to reach the connection.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "edb")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CConexaoNFSe** ObterValor(CMapConexoesNFSe* c, CCodigoMunicipioIBGE.CodigoMunicipioIBGE key);

	[DllImport(NativoNFLNFe, EntryPoint = "eea")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void eea(CNFECertificados* c, gl* lista);

	[DllImport(NativoNFLNFe, EntryPoint = "eeb")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void eeb(CNFECertificados* c, gm* lista);

	[DllImport(NativoNFLNFe, EntryPoint = "exe")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Copiar(CWKInicializador* c, CWKInicializador* e);

	/// <summary>
	/// Takes the day, month and year in that order, each as a ushort.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "fjf")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DefinirData(CWKDmaUSHORT* c, ushort iDia, ushort iMes, ushort iAno);

	[DllImport(NativoNFLNFe, EntryPoint = "fkg")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void InicializarInstancia(CWinApp* c);

	[DllImport(NativoNFLNFe, EntryPoint = "fkh")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DestruirCWinApp(CWinApp* c);

	[DllImport(NativoNFLNFe, EntryPoint = "ezh")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int ObterQuantidadeCampo(CWKDFCLay* c, ushort iCodigo);

	/// <summary>
	/// The value is a zero-terminated byte string written into the layout field identified by
	/// iCodigo.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "ezg")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void PreencherCampo(CWKDFCLay* c, ushort iCodigo, sbyte* pPeloValor);

	/// <summary>
	/// Inicializar, Finalizar and Executar operate on the same CAutoRun object.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "fig")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int Inicializar(CAutoRun* c);

	[DllImport(NativoNFLNFe, EntryPoint = "fif")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int Finalizar(CAutoRun* c);

	/// <summary>
	/// bool* is blittable, so the native side sees the caller's 1-byte C# bool unmarshalled. It can
	/// read or change that flag while it runs, so the flag must stay at a fixed address for the
	/// whole call.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "fie")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int Executar(CAutoRun* c, bool* bContinuarExecutando);

	/// <summary>
	/// Each constructor import takes the address of storage for the object and returns a pointer of
	/// the same type.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "ejv")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CDistribuicaoNFeServico* ConstruirCDistribuicaoNFeServico(CDistribuicaoNFeServico* c);

	[DllImport(NativoNFLNFe, EntryPoint = "epy")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CImpressaoNFeServico* ConstruirCImpressaoNFeServico(CImpressaoNFeServico* c);

	[DllImport(NativoNFLNFe, EntryPoint = "ekr")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CEmissaoNFeServico* ConstruirCEmissaoNFeServico(CEmissaoNFeServico* c);

	[DllImport(NativoNFLNFe, EntryPoint = "eez")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CWKPortalArmazenamento* ConstruirCWKPortalArmazenamento(CWKPortalArmazenamento* c);

	[DllImport(NativoNFLNFe, EntryPoint = "cwt")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern CConexaoGNRE* ConstruirCConexaoGNRE(CConexaoGNRE* c);

	/// <summary>
	/// The @ prefix lets the C# name match the export new, which is a keyword in C#.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "new")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* @new(uint size);

	/// <summary>
	/// Receives a function pointer to a destructor and the object it applies to.
	/// </summary>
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

	/// <summary>
	/// Unlike InternalDllMain, this import takes the instance handle as an int, not as a pointer.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "RawDllMain")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int RawDllMain(int hInstance, int dwReason, int lpReserved);

	/// <summary>
	/// Registers func through the export _atexit_m.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "_atexit_m")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int _atexit_m(delegate*<void> func);

	[DllImport(NativoNFLNFe, EntryPoint = "etf")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DestruirObjetoGlobal();

	/// <summary>
	/// This bool return and the next are both marshalled as 4-byte BOOLs.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "eui")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern bool DefaultDomainHasPerProcess();

	[DllImport(NativoNFLNFe, EntryPoint = "euj")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern bool DefaultDomainHasNative();

	[DllImport(NativoNFLNFe, EntryPoint = "AfxThrowOleException")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void AfxThrowOleException(int sc);

	[DllImport(NativoNFLNFe, EntryPoint = "RELEASE_REG_NFE_MESTRE_NFSNFEPS")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void RELEASE_REG_NFE_MESTRE_NFSNFEPS(tagREG_NFE_MESTRE_NFSNFEPS* pReg);

	/// <summary>
	/// The layout, printer and output file are zero-terminated byte strings. The file type, copies,
	/// tray and preview options are passed as ints.
	/// </summary>
	[DllImport(NativoNFLNFe, EntryPoint = "eag")]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void GerarRelatorio(CGeradorRelCCe* c, tagREG_GERADANFE_NFE_NFSNFEPS* pRegNFe, tagREG_EVENTONF_PROCEVENTONFE_NFSNFEPS* pRegEvento, sbyte* sLayout, sbyte* sImpressora, sbyte* sArquivo, int iTipoArquivo, int iCopias, int iBandeja, int iPreVisualizar);
}

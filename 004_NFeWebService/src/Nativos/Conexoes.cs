// Declarations of native types of the original mixed-mode DLL whose native half is not in the
// repository: the managed code only points at them. Sizes are those that the code's offsets imply (x86).
using System.Runtime.InteropServices;

/// <summary>
/// Every type here is an empty struct with no data of its own. Each serves as a distinct pointer
/// type per connection class, so passing one city's connection where another's is expected takes an
/// explicit cast.
/// </summary>
internal unsafe struct CConexaoAbrasf { }
internal unsafe struct CConexaoAbrasf200 { }
internal unsafe struct CConexaoBelem { }
internal unsafe struct CConexaoBeloHorizonte { }
internal unsafe struct CConexaoBlumenau { }
internal unsafe struct CConexaoBrodowski { }
internal unsafe struct CConexaoCachoeiro { }
internal unsafe struct CConexaoCampinas { }
internal unsafe struct CConexaoCampoGrande { }
internal unsafe struct CConexaoCanoas { }
internal unsafe struct CConexaoCaxias { }
/// <summary>
/// C# structs cannot inherit, so to the compiler a pointer to a Base type and a pointer to a type
/// with a related name are unrelated. Moving between them always takes a pointer cast.
/// </summary>
internal unsafe struct CConexaoCaxiasBase { }
internal unsafe struct CConexaoContagem { }
internal unsafe struct CConexaoCuritiba { }
internal unsafe struct CConexaoDSF { }
internal unsafe struct CConexaoDSFBase { }
internal unsafe struct CConexaoDourados { }
internal unsafe struct CConexaoEsteio { }
internal unsafe struct CConexaoFGMAISS { }
internal unsafe struct CConexaoFisslex { }
internal unsafe struct CConexaoFlorianopolis { }
internal unsafe struct CConexaoFlyeNota { }
/// <summary>
/// This is the only connection type given a size: sizeof reports 24, while every other type here
/// reports 1.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 24)]
internal unsafe struct CConexaoGNRE { }
internal unsafe struct CConexaoGaspar { }
internal unsafe struct CConexaoGinfes { }
internal unsafe struct CConexaoIPM { }
internal unsafe struct CConexaoIPMBase { }
internal unsafe struct CConexaoISSNetOnline { }
internal unsafe struct CConexaoItajai { }
internal unsafe struct CConexaoJuizDeFora { }
internal unsafe struct CConexaoMacae { }
internal unsafe struct CConexaoMaracanau { }
internal unsafe struct CConexaoNFSe { }
internal unsafe struct CConexaoNFSeBase { }
internal unsafe struct CConexaoNatal { }
internal unsafe struct CConexaoNiteroi { }
internal unsafe struct CConexaoNovoHamburgo { }
internal unsafe struct CConexaoPontaGrossa { }
internal unsafe struct CConexaoPortoAlegre { }
internal unsafe struct CConexaoPraiaGrande { }
internal unsafe struct CConexaoProdam { }
internal unsafe struct CConexaoRioDasOstras { }
internal unsafe struct CConexaoRioDeJaneiro { }
internal unsafe struct CConexaoSalvador { }
internal unsafe struct CConexaoSantaMaria { }
internal unsafe struct CConexaoSaoJose { }
internal unsafe struct CConexaoSaoLeopoldo { }
internal unsafe struct CConexaoSaoLuis { }
internal unsafe struct CConexaoSaoPaulo { }
internal unsafe struct CConexaoVilaVelha { }

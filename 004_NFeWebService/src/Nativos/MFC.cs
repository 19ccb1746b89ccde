// Declarations of native types of the original mixed-mode DLL whose native half is not in the
// repository: the managed code only points at them. Sizes are those that the code's offsets imply (x86).
using System.Runtime.InteropServices;

/// <summary>
/// No layout attribute and no fields means C# gives it a size of 1, so it serves only as a pointer
/// target and its own size must never be used for offsets.
/// </summary>
internal unsafe struct CFile { }
/// <summary>
/// With Size set and no fields, sizeof reports 20, so a record that embeds it or a pointer stepped
/// over it moves 20 bytes; that matches an x86 MFC CArray: vtable pointer, data pointer, size,
/// capacity and grow-by, 4 bytes each.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayNFSeRps { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayChar { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayMestreWebServiceUF { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayMestreWebService3 { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayMestreWebServiceUF2 { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayByte { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayMestreWebServiceUF3 { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayByte2 { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayProtNFe { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayRetCancNFe { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayRetDPEC { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayInfCorrecaoCTe { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayProtCTe { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayRetCancCTe { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayInfCad { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayCampoItem { }
/// <summary>
/// Pointer-only like CFile, since its native size is not declared here.
/// </summary>
internal unsafe struct CMapConexoesNFSe { }
internal unsafe struct gl { }
internal unsafe struct gm { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayInt { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CArrayDestinatarios { }
internal unsafe struct HINSTANCE__ { }
[StructLayout(LayoutKind.Explicit, Size = 8)]
internal unsafe struct PostDllMain { }
internal unsafe struct PostRawDllMain { }

namespace ATL
{
/// <summary>
/// On x86 an ATL CString holds just the pointer to its character buffer, hence 4 bytes;
/// CSimpleString below has the same layout.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 4)]
internal unsafe struct CString { }
[StructLayout(LayoutKind.Explicit, Size = 4)]
internal unsafe struct CSimpleString { }
/// <summary>
/// CComBSTR wraps one BSTR pointer, again 4 bytes on x86.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 4)]
internal unsafe struct CComBSTR { }
internal unsafe struct ct { }
internal unsafe struct cv { }
internal unsafe struct gp { }
internal unsafe struct gq { }
internal unsafe struct gy { }
internal unsafe struct gz { }
internal unsafe struct ha { }
internal unsafe struct hb { }
internal unsafe struct hc { }
internal unsafe struct hd { }
internal unsafe struct he { }
internal unsafe struct hp { }
internal unsafe struct hq { }
internal unsafe struct hs { }
internal unsafe struct ht { }
}

namespace std
{
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct basic_string { }
}

namespace std.tr1
{
/// <summary>
/// Only the 3408-byte size is declared, so no field of its state can be read from managed code.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 3408)]
internal unsafe struct mersenne_twister { }
}

namespace v
{
internal unsafe struct CAssoc { }
}

namespace a
{
internal unsafe struct CharArray300 { }
}

/// <summary>
/// These are the 16 bytes of the Windows GUID: a 4-byte field, two 2-byte fields and an 8-byte
/// field.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 16)]
internal unsafe struct _GUID { }
/// <summary>
/// It is declared without a size, so it can only be passed by pointer.
/// </summary>
internal unsafe struct _SECURITY_ATTRIBUTES { }

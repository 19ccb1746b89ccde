// Declarations of native types of the original mixed-mode DLL whose native half is not in the
// repository: the managed code only points at them. Sizes are those that the code's offsets imply (x86).
using System.Runtime.InteropServices;

internal unsafe struct CFile { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct bs { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct cy { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct ea { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct eb { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct ec { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct ed { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct ee { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct ef { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct eg { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct eh { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct ej { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct ek { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct el { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct em { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct en { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct fx { }
internal unsafe struct gc { }
internal unsafe struct gl { }
internal unsafe struct gm { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct hf { }
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct hu { }
internal unsafe struct HINSTANCE__ { }
[StructLayout(LayoutKind.Explicit, Size = 8)]
internal unsafe struct PostDllMain { }
internal unsafe struct PostRawDllMain { }

namespace ATL
{
[StructLayout(LayoutKind.Explicit, Size = 4)]
internal unsafe struct u { }
[StructLayout(LayoutKind.Explicit, Size = 4)]
internal unsafe struct bm { }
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
internal unsafe struct cq { }
}

namespace std.tr1
{
[StructLayout(LayoutKind.Explicit, Size = 3408)]
internal unsafe struct cw { }
}

namespace v
{
internal unsafe struct CAssoc { }
}

namespace a
{
internal unsafe struct ei { }
}

[StructLayout(LayoutKind.Explicit, Size = 16)]
internal unsafe struct _GUID { }
internal unsafe struct _SECURITY_ATTRIBUTES { }

// Declarations of native types of the original mixed-mode DLL whose native half is not in the
// repository: the managed code only points at them. Sizes are those that the code's offsets imply (x86).
using System.Runtime.InteropServices;

internal unsafe struct CFile { }
internal unsafe struct bs { }
internal unsafe struct cy { }
internal unsafe struct ea { }
internal unsafe struct eb { }
internal unsafe struct ec { }
internal unsafe struct ed { }
internal unsafe struct ee { }
internal unsafe struct ef { }
internal unsafe struct eg { }
internal unsafe struct eh { }
internal unsafe struct ej { }
internal unsafe struct ek { }
internal unsafe struct el { }
internal unsafe struct em { }
internal unsafe struct en { }
internal unsafe struct fx { }
internal unsafe struct gc { }
internal unsafe struct gl { }
internal unsafe struct gm { }
internal unsafe struct hf { }
internal unsafe struct hu { }
internal unsafe struct HINSTANCE__ { }
[StructLayout(LayoutKind.Explicit, Size = 8)]
internal unsafe struct PostDllMain { }
internal unsafe struct PostRawDllMain { }

namespace ATL
{
internal unsafe struct u { }
internal unsafe struct bm { }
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
internal unsafe struct cq { }
}

namespace std.tr1
{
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

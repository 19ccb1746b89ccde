// Layouts of the reply records of the NF-e/CT-e queries, the registry query and the cancellation, as
// the job drivers (Servicos/CServicoSEFAZ.cs) and their parsers fill them. Offsets agree with those
// that the code already uses: the cancellation offsets of Module1.LerRetCancNFe, the x86 array slots that the
// RELEASE_REG_* helpers read (NF-e query 4544-4583, CT-e query 4240-4279; left zero here), the sizes
// of the protocol entries (1520) and of one registry entry (6900 = 23 text slots).
using System.Runtime.InteropServices;

/// <summary>One protNFe of an NF-e query (1520 bytes).</summary>
[StructLayout(LayoutKind.Explicit, Size = 1520)]
internal unsafe struct tagREG_NFECONSULTANF_RET_PROTNFE_NFSNFEPS
{
    [FieldOffset(0)] public ushort versao;
    [FieldOffset(2)] public sbyte tpAmb;
    [FieldOffset(4)] public int cStat;
    [FieldOffset(8)] public long nProt;
    [FieldOffset(16)] public fixed sbyte verAplic[300];
    [FieldOffset(316)] public fixed sbyte chNFe[300];
    [FieldOffset(616)] public fixed sbyte dhRecbto[300];
    [FieldOffset(916)] public fixed sbyte digVal[300];
    [FieldOffset(1216)] public fixed sbyte xMotivo[300];
}

/// <summary>Reply of the NF-e query (retConsSitNFe): head, then the first protNFe after the array slots.</summary>
[StructLayout(LayoutKind.Explicit, Size = 6104)]
internal unsafe struct tagREG_NFECONSULTANF_RET_NFSNFEPS
{
    [FieldOffset(0)] public tagREG_BASE_RET_NFSNFEPS m_pOpRetBase;
    [FieldOffset(3320)] public ushort versao;
    [FieldOffset(3322)] public sbyte tpAmb;
    [FieldOffset(3324)] public int cStat;
    [FieldOffset(3328)] public fixed sbyte verAplic[300];
    [FieldOffset(3628)] public fixed sbyte xMotivo[300];
    [FieldOffset(3928)] public fixed sbyte cUF[300];
    [FieldOffset(4228)] public fixed sbyte chNFe[300];
    [FieldOffset(4584)] public tagREG_NFECONSULTANF_RET_PROTNFE_NFSNFEPS protNFe;
}

/// <summary>One protCTe of a CT-e query (1520 bytes).</summary>
[StructLayout(LayoutKind.Explicit, Size = 1520)]
internal unsafe struct tagREG_CTECONSULTACT_RET_PROTCTE_NFSNFEPS
{
    [FieldOffset(0)] public ushort versao;
    [FieldOffset(2)] public sbyte tpAmb;
    [FieldOffset(4)] public int cStat;
    [FieldOffset(8)] public long nProt;
    [FieldOffset(16)] public fixed sbyte verAplic[300];
    [FieldOffset(316)] public fixed sbyte chCTe[300];
    [FieldOffset(616)] public fixed sbyte dhRecbto[300];
    [FieldOffset(916)] public fixed sbyte digVal[300];
    [FieldOffset(1216)] public fixed sbyte xMotivo[300];
}

/// <summary>Reply of the CT-e query (retConsSitCTe): head, then the first protCTe after the array slots.</summary>
[StructLayout(LayoutKind.Explicit, Size = 5800)]
internal unsafe struct tagREG_CTECONSULTACT_RET_NFSNFEPS
{
    [FieldOffset(0)] public tagREG_BASE_RET_NFSNFEPS m_pOpRetBase;
    [FieldOffset(3320)] public ushort versao;
    [FieldOffset(3322)] public sbyte tpAmb;
    [FieldOffset(3324)] public int cStat;
    [FieldOffset(3328)] public fixed sbyte verAplic[300];
    [FieldOffset(3628)] public fixed sbyte xMotivo[300];
    [FieldOffset(3928)] public fixed sbyte cUF[300];
    [FieldOffset(4280)] public tagREG_CTECONSULTACT_RET_PROTCTE_NFSNFEPS protCTe;
}

/// <summary>One taxpayer of the registry query (infCad): 23 text slots.</summary>
[StructLayout(LayoutKind.Explicit, Size = 6900)]
internal unsafe struct tagREG_NFECONSULTACADASTRO_INFOCAD_NFSNFEPS
{
    [FieldOffset(0)] public fixed sbyte IE[300];
    [FieldOffset(300)] public fixed sbyte CNPJ[300];
    [FieldOffset(600)] public fixed sbyte CPF[300];
    [FieldOffset(900)] public fixed sbyte UF[300];
    [FieldOffset(1200)] public fixed sbyte cSit[300];
    [FieldOffset(1500)] public fixed sbyte indCredNFe[300];
    [FieldOffset(1800)] public fixed sbyte indCredCTe[300];
    [FieldOffset(2100)] public fixed sbyte xNome[300];
    [FieldOffset(2400)] public fixed sbyte xFant[300];
    [FieldOffset(2700)] public fixed sbyte xRegApur[300];
    [FieldOffset(3000)] public fixed sbyte CNAE[300];
    [FieldOffset(3300)] public fixed sbyte dIniAtiv[300];
    [FieldOffset(3600)] public fixed sbyte dUltSit[300];
    [FieldOffset(3900)] public fixed sbyte dBaixa[300];
    [FieldOffset(4200)] public fixed sbyte IEUnica[300];
    [FieldOffset(4500)] public fixed sbyte IEAtual[300];
    [FieldOffset(4800)] public fixed sbyte xLgr[300];
    [FieldOffset(5100)] public fixed sbyte nro[300];
    [FieldOffset(5400)] public fixed sbyte xCpl[300];
    [FieldOffset(5700)] public fixed sbyte xBairro[300];
    [FieldOffset(6000)] public fixed sbyte cMun[300];
    [FieldOffset(6300)] public fixed sbyte xMun[300];
    [FieldOffset(6600)] public fixed sbyte CEP[300];
}

/// <summary>Head of the registry query's reply (retConsCad/infCons); the taxpayers go to an infCad array.</summary>
[StructLayout(LayoutKind.Explicit, Size = 4528)]
internal unsafe struct tagREG_NFECONSULTACADASTRO_RET_NFSNFEPS
{
    [FieldOffset(0)] public tagREG_BASE_RET_NFSNFEPS m_pOpRetBase;
    [FieldOffset(3320)] public ushort versao;
    [FieldOffset(3324)] public int cStat;
    [FieldOffset(3328)] public fixed sbyte verAplic[300];
    [FieldOffset(3628)] public fixed sbyte xMotivo[300];
    [FieldOffset(3928)] public fixed sbyte UF[300];
    [FieldOffset(4228)] public fixed sbyte dhCons[300];
}

/// <summary>Reply of the cancellation (retCancNFe), on the offsets that Module1.LerRetCancNFe writes.</summary>
[StructLayout(LayoutKind.Explicit, Size = 5148)]
internal unsafe struct tagREG_NFECANCELAMENTO_RET_NFSNFEPS
{
    [FieldOffset(0)] public tagREG_BASE_RET_NFSNFEPS m_pOpRetBase;
    [FieldOffset(3320)] public long nProt;
    [FieldOffset(3328)] public int cStat;
    [FieldOffset(3336)] public ushort versao;
    [FieldOffset(3344)] public fixed sbyte Id[300];
    [FieldOffset(3644)] public fixed sbyte verAplic[300];
    [FieldOffset(3944)] public fixed sbyte xMotivo[300];
    [FieldOffset(4244)] public fixed sbyte cUF[300];
    [FieldOffset(4544)] public fixed sbyte chNFe[300];
    [FieldOffset(4844)] public fixed sbyte dhRecbto[300];
    [FieldOffset(5144)] public sbyte tpAmb;
}

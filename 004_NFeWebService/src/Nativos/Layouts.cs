// Layouts of the native records and classes that the managed code reads by field name. Offsets
// agree with those that the code uses; x86 MFC containers keep their x86 offsets (compile-only code).
using System;
using System.Runtime.InteropServices;

/// <summary>Common head of the reply records: error code and text (filled by TrataExcecaoBasica2).</summary>
[StructLayout(LayoutKind.Explicit, Size = 3320)]
internal unsafe struct tagREG_BASE_RET_NFSNFEPS
{
    /// <summary>
    /// Every reply record that embeds this head puts it at offset 0 and starts its own fields at
    /// 3320, the head's size. A pointer to any of those records can therefore be read as this type.
    /// </summary>
    [FieldOffset(0)] public int iCodigo;
    /// <summary>
    /// Occupies bytes 4 to 303; the rest of the 3320 bytes has no declared field. Reading it as
    /// text needs a NUL within the 300 bytes.
    /// </summary>
    [FieldOffset(4)] public fixed sbyte sMensagem[300];
}

[StructLayout(LayoutKind.Explicit, Size = 5160)]
internal unsafe struct tagREG_NFESTATUSSERVICONF_RET_NFSNFEPS
{
    [FieldOffset(0)] public tagREG_BASE_RET_NFSNFEPS m_pOpRetBase;
    /// <summary>
    /// versao takes bytes 3320-3321 and tpAmb the single byte 3322. Byte 3323 is padding, which
    /// puts cStat on the 4-byte boundary 3324.
    /// </summary>
    [FieldOffset(3320)] public ushort versao;
    [FieldOffset(3322)] public sbyte tpAmb;
    [FieldOffset(3324)] public int cStat;
    [FieldOffset(3328)] public int tMed;
    /// <summary>
    /// Six 300-byte texts run back to back from 3332, the last ending at 4832+300 = 5132; bytes
    /// 5132-5135 carry no field.
    /// </summary>
    [FieldOffset(3332)] public fixed sbyte verAplic[300];
    [FieldOffset(3632)] public fixed sbyte xMotivo[300];
    [FieldOffset(3932)] public fixed sbyte cUF[300];
    [FieldOffset(4232)] public fixed sbyte dhRecbto[300];
    [FieldOffset(4532)] public fixed sbyte dhRetorno[300];
    [FieldOffset(4832)] public fixed sbyte xObs[300];
    /// <summary>
    /// These pointers refer to memory outside the record, so copying the struct copies the
    /// addresses, not the text. The two pointer slots are 8 bytes apart, and the two ints after
    /// them end at 5160, the declared size.
    /// </summary>
    [FieldOffset(5136)] public sbyte* pszVersao;
    [FieldOffset(5144)] public sbyte* pszProtocoloRecebimento;
    [FieldOffset(5152)] public int nMaxVersao;
    [FieldOffset(5156)] public int nMaxProtocoloRecebimento;
}

[StructLayout(LayoutKind.Explicit, Size = 6636)]
internal unsafe struct tagREG_NFEINUTILIZACAO_RET_NFSNFEPS
{
    [FieldOffset(0)] public tagREG_BASE_RET_NFSNFEPS m_pOpRetBase;
    [FieldOffset(3320)] public ushort vs_versao_layout;
    [FieldOffset(3322)] public sbyte em_tpAmbiente;
    [FieldOffset(3324)] public int ul_codigoReposta;
    /// <summary>
    /// The 8-byte receipt number takes bytes 3328-3335, so the texts start at 3336 rather than 3332
    /// as in the status reply. Eleven 300-byte texts then end at 6636, the record size.
    /// </summary>
    [FieldOffset(3328)] public long ll_numeroRecibo;
    [FieldOffset(3336)] public fixed sbyte st_versaoAplicativo[300];
    [FieldOffset(3636)] public fixed sbyte msg_mensagemResposta[300];
    [FieldOffset(3936)] public fixed sbyte msg_codigoUF[300];
    [FieldOffset(4236)] public fixed sbyte msg_AnoInutilizacao[300];
    [FieldOffset(4536)] public fixed sbyte msg_cnpjDestinatario[300];
    [FieldOffset(4836)] public fixed sbyte msg_modelo[300];
    [FieldOffset(5136)] public fixed sbyte msg_serieNFe[300];
    [FieldOffset(5436)] public fixed sbyte msg_numeroNFIni[300];
    [FieldOffset(5736)] public fixed sbyte msg_numeroNFFin[300];
    [FieldOffset(6036)] public fixed sbyte dt_respostaData[300];
    [FieldOffset(6336)] public fixed sbyte msg_detEvento[300];
}

[StructLayout(LayoutKind.Explicit, Size = 2432)]
internal unsafe struct tagREG_EVENTONF_RETEVENTO_NFSNFEPS
{
    /// <summary>
    /// This record has no error head, so its fields start at 0. nSeqEvento is at byte 16 and bytes
    /// 17-23 are padding, which puts nProt on the 8-byte boundary 24. Eight texts then fill bytes
    /// 32 to 2431.
    /// </summary>
    [FieldOffset(0)] public ushort versao;
    [FieldOffset(2)] public sbyte tpAmb;
    [FieldOffset(4)] public short cOrgao;
    [FieldOffset(8)] public int cStat;
    [FieldOffset(12)] public int tpEvento;
    [FieldOffset(16)] public byte nSeqEvento;
    [FieldOffset(24)] public long nProt;
    [FieldOffset(32)] public fixed sbyte Id[300];
    [FieldOffset(332)] public fixed sbyte verAplic[300];
    [FieldOffset(632)] public fixed sbyte xMotivo[300];
    [FieldOffset(932)] public fixed sbyte chNFe[300];
    [FieldOffset(1232)] public fixed sbyte cNPJDest[300];
    [FieldOffset(1532)] public fixed sbyte cPFDest[300];
    [FieldOffset(1832)] public fixed sbyte emailDest[300];
    [FieldOffset(2132)] public fixed sbyte dhRegEvento[300];
}

/// <summary>infEvento of an NF-e event (filled by Module1.LerEventoNFe).</summary>
[StructLayout(LayoutKind.Explicit, Size = 4014)]
internal unsafe struct tagREG_EVENTONF_INFEVENTO_NFSNFEPS
{
    /// <summary>
    /// Here cOrgao is at 2 and tpAmb at 4, the reverse of the retEvento record, where tpAmb is at 2
    /// and cOrgao at 4.
    /// </summary>
    [FieldOffset(0)] public ushort versao;
    [FieldOffset(2)] public short cOrgao;
    [FieldOffset(4)] public sbyte tpAmb;
    [FieldOffset(8)] public int tpEvento;
    [FieldOffset(12)] public byte nSeqEvento;
    /// <summary>
    /// The texts are packed right after the one-byte nSeqEvento at 12, so they start at the odd
    /// offset 13 and step by 300.
    /// </summary>
    [FieldOffset(13)] public fixed sbyte Id[300];
    [FieldOffset(313)] public fixed sbyte CNPJ[300];
    [FieldOffset(613)] public fixed sbyte CPF[300];
    [FieldOffset(913)] public fixed sbyte chNFe[300];
    [FieldOffset(1213)] public fixed sbyte dhEvento[300];
    [FieldOffset(1513)] public fixed sbyte verEvento[300];
    [FieldOffset(1813)] public fixed sbyte descEvento[300];
    [FieldOffset(2113)] public fixed sbyte xCondUso[300];
    [FieldOffset(2413)] public fixed sbyte nProt[300];
    [FieldOffset(2713)] public fixed sbyte xJust[300];
    /// <summary>
    /// This text is 1001 bytes, wider than the others; 3013+1001 = 4014, the record size.
    /// </summary>
    [FieldOffset(3013)] public fixed sbyte xCorrecao[1001];
}

[StructLayout(LayoutKind.Explicit, Size = 6444)]
internal unsafe struct tagREG_EVENTONF_PROCEVENTONFE_NFSNFEPS
{
    [FieldOffset(0)] public ushort versao;
    /// <summary>
    /// evento spans bytes 4 to 4017 (4014 bytes), so retEvento begins directly after it at 4018.
    /// </summary>
    [FieldOffset(4)] public tagREG_EVENTONF_INFEVENTO_NFSNFEPS evento;
    [FieldOffset(4018)] public tagREG_EVENTONF_RETEVENTO_NFSNFEPS retEvento;
}

[StructLayout(LayoutKind.Explicit, Size = 1532)]
internal unsafe struct tagREG_EVENTOCT_RETEVENTO_NFSNFEPS
{
    /// <summary>
    /// Up to offset 32 the offsets match the NF-e retEvento record field by field; five texts then
    /// end at 1532.
    /// </summary>
    [FieldOffset(0)] public ushort vs_versao;
    [FieldOffset(2)] public sbyte em_tpAmbiente;
    [FieldOffset(4)] public short em_cOrgao;
    [FieldOffset(8)] public int ul_cStat;
    [FieldOffset(12)] public int ul_tpEvento;
    [FieldOffset(16)] public byte em_nSeqEvento;
    [FieldOffset(24)] public long ll_numeroRegistroEvento;
    [FieldOffset(32)] public fixed sbyte msg_detEvento[300];
    [FieldOffset(332)] public fixed sbyte em_verAplic[300];
    [FieldOffset(632)] public fixed sbyte em_MotivocStat[300];
    [FieldOffset(932)] public fixed sbyte em_ChaveCTe[300];
    [FieldOffset(1232)] public fixed sbyte dt_dataRegistroEvento[300];
}

/// <summary>infEvento of a CT-e event (filled by Module1.LerEventoCTe).</summary>
[StructLayout(LayoutKind.Explicit, Size = 2413)]
internal unsafe struct tagREG_EVENTOCT_INFEVENTO_NFSNFEPS
{
    [FieldOffset(0)] public ushort vs_versao;
    [FieldOffset(2)] public short em_cOrgao;
    [FieldOffset(4)] public sbyte em_tpAmbiente;
    [FieldOffset(8)] public int ul_tpEvento;
    [FieldOffset(12)] public byte em_nSeqEvento;
    /// <summary>
    /// The texts are packed from 13 as in the NF-e infEvento, but there are eight of them, ending
    /// at 2113+300 = 2413, the record size.
    /// </summary>
    [FieldOffset(13)] public fixed sbyte msg_Id[300];
    [FieldOffset(313)] public fixed sbyte msg_CNPJ[300];
    [FieldOffset(613)] public fixed sbyte msg_chCTe[300];
    [FieldOffset(913)] public fixed sbyte msg_dhEvento[300];
    [FieldOffset(1213)] public fixed sbyte msg_descEvento[300];
    [FieldOffset(1513)] public fixed sbyte msg_nProt[300];
    [FieldOffset(1813)] public fixed sbyte msg_xJust[300];
    [FieldOffset(2113)] public fixed sbyte msg_xCondUso[300];
}

[StructLayout(LayoutKind.Explicit, Size = 3952)]
internal unsafe struct tagREG_EVENTOCT_PROCEVENTOCTE_NFSNFEPS
{
    [FieldOffset(0)] public ushort vs_versao;
    /// <summary>
    /// eventoCTe spans bytes 4 to 2416 and bytes 2417-2419 are skipped. rregretEvento therefore
    /// starts at 2420 and ends at 2420+1532 = 3952, the record size.
    /// </summary>
    [FieldOffset(4)] public tagREG_EVENTOCT_INFEVENTO_NFSNFEPS eventoCTe;
    [FieldOffset(2420)] public tagREG_EVENTOCT_RETEVENTO_NFSNFEPS rregretEvento;
}

[StructLayout(LayoutKind.Explicit, Size = 5132)]
internal unsafe struct tagREG_CTESTATUSSERVICOCT_RET_NFSNFEPS
{
    [FieldOffset(0)] public tagREG_BASE_RET_NFSNFEPS m_pOpRetBase;
    /// <summary>
    /// The offsets match the NF-e status reply up to 5132, but there is no pointer tail, so this
    /// record is 28 bytes shorter.
    /// </summary>
    [FieldOffset(3320)] public ushort vs_versao;
    [FieldOffset(3322)] public sbyte em_tpAmbiente;
    [FieldOffset(3324)] public int ul_codigoReposta;
    [FieldOffset(3328)] public int ul_tempoMedio;
    [FieldOffset(3332)] public fixed sbyte st_versaoAplicativo[300];
    [FieldOffset(3632)] public fixed sbyte msg_mensagemResposta[300];
    [FieldOffset(3932)] public fixed sbyte msg_codigoUF[300];
    [FieldOffset(4232)] public fixed sbyte dt_respostaData[300];
    [FieldOffset(4532)] public fixed sbyte dt_dataRetorno[300];
    [FieldOffset(4832)] public fixed sbyte msg_observacao[300];
}

[StructLayout(LayoutKind.Explicit, Size = 4864)]
internal unsafe struct tagREG_NFEDPEC_RECEPCAO_RET_NFSNFEPS
{
    [FieldOffset(0)] public tagREG_BASE_RET_NFSNFEPS m_pOpRetBase;
    [FieldOffset(3320)] public ushort vs_versao_layout;
    [FieldOffset(3322)] public sbyte em_tpAmbiente;
    [FieldOffset(3324)] public int ul_codigoReposta;
    [FieldOffset(3328)] public long ll_numeroRecibo;
    [FieldOffset(3336)] public fixed sbyte st_versaoAplicativo[300];
    [FieldOffset(3636)] public fixed sbyte msg_mensagemResposta[300];
    [FieldOffset(3936)] public fixed sbyte dt_respostaData[300];
    [FieldOffset(4236)] public fixed sbyte msg_chaveNFe[300];
    /// <summary>
    /// Five texts from 3336 end at 4836; the last 28 bytes, up to 4864, have no declared field.
    /// </summary>
    [FieldOffset(4536)] public fixed sbyte msg_detEvento[300];
}

[StructLayout(LayoutKind.Explicit, Size = 3928)]
internal unsafe struct tagREG_NFEDISTDFEINTERESSE_RET_NFSNFEPS
{
    [FieldOffset(0)] public tagREG_BASE_RET_NFSNFEPS m_pOpRetBase;
    [FieldOffset(3320)] public ushort vs_versao;
    [FieldOffset(3322)] public sbyte em_tpAmbiente;
    [FieldOffset(3324)] public int ul_codigoReposta;
    /// <summary>
    /// There is no receipt number here, so the texts start at 3328; the two of them end at 3928,
    /// the record size.
    /// </summary>
    [FieldOffset(3328)] public fixed sbyte st_versaoAplicativo[300];
    [FieldOffset(3628)] public fixed sbyte msg_mensagemResposta[300];
}

/// <summary>The NFS-e view of the master record (same memory as tagREG_NFE_MESTRE_NFSNFEPS, Module1.ObterRegistroMestre/ObterRegistroMestreNFSe).</summary>
[StructLayout(LayoutKind.Explicit, Size = 647)]
internal unsafe struct tagREG_NFE_MESTRENFSE_NFSNFEPS
{
    /// <summary>
    /// Each sbyte field is only the first byte of a text area, so read the text through its
    /// address. The areas at 25, 55 and 85 are 30 bytes apart, which bounds each of the first two
    /// texts, NUL included, to 30 bytes.
    /// </summary>
    [FieldOffset(0)] public int NFSE_NFESE_TIMEOUT;
    [FieldOffset(12)] public int NFSE_NFEPS_SERVIDORPORTA;
    [FieldOffset(25)] public sbyte NFSE_NFEPS_USUARIO;
    [FieldOffset(55)] public sbyte NFSE_NFEPS_SENHA;
    [FieldOffset(85)] public sbyte NFSE_NFEPS_SERVIDORPROXY;
    [FieldOffset(347)] public sbyte NFSE_NFESP_DOMINIO;
}

[StructLayout(LayoutKind.Explicit, Size = 308)]
internal unsafe struct tagREG_DADOS_CONTROLE
{
    [FieldOffset(0)] public fixed sbyte sArquivo[300];
    [FieldOffset(300)] public uint dwTickCount;
    [FieldOffset(304)] public int bTentativasDuplicidade;
}

[StructLayout(LayoutKind.Explicit, Size = 68)]
internal unsafe struct CNFeDistribuirBasicoDados
{
    /// <summary>
    /// Pointers sit every 8 bytes from 0 to 40, and the five ints fill bytes 48 to 67, ending at
    /// the declared size 68.
    /// </summary>
    [FieldOffset(0)] public CNFeParametrosNFSDWS* m_pINFe;
    [FieldOffset(8)] public CONFIGURACOES_COMERCIAIS_NFSNFEPS* m_pIComercial;
    [FieldOffset(16)] public CONFIG_CORP_FRANQ_RETAG_TELEMKT_NFSNFEPS* m_pICFRT;
    [FieldOffset(24)] public DADOS_PLANORETAG_NFSNFEPS* m_pIPlano;
    [FieldOffset(32)] public tagREG_BASE_RET_NFSNFEPS* m_pRegRetorno;
    [FieldOffset(40)] public void* m_pCNFe;
    [FieldOffset(48)] public int m_iRetCode;
    [FieldOffset(52)] public int m_iErrorCode;
    [FieldOffset(56)] public int m_iSituacaoECHANFE;
    [FieldOffset(60)] public int m_iUltimaERROR_FILE_NF_NUMBER;
    [FieldOffset(64)] public int m_iExisteNotaFiscal;
}

/// <summary>The NF-e emission monitor (0-81: CNFeWKBase settings; folders: watched @1600, control @1900, log @2200).</summary>
[StructLayout(LayoutKind.Explicit, Size = 12416)]
internal unsafe struct CEmissaoNFeServico
{
    /// <summary>
    /// Bytes before 96, and those between the pointer at 120 and offset 1600, have no declared
    /// field.
    /// </summary>
    [FieldOffset(96)] public IntPtr hEventChange;
    [FieldOffset(104)] public uint dwTickCount;
    [FieldOffset(112)] public __POSITION* pRegControle;
    [FieldOffset(120)] public tagREG_NFE_MESTRENFE_CONTINGENCIA_NFSNFEPS* pRegNFeConting;
    [FieldOffset(1600)] public fixed sbyte sPastaMonitorada[300];
    [FieldOffset(1900)] public fixed sbyte sPastaControle[300];
    [FieldOffset(2200)] public fixed sbyte sPastaLog[300];
}

[StructLayout(LayoutKind.Explicit, Size = 28)]
internal unsafe struct CArchive
{
    /// <summary>
    /// m_nMode is the only declared field; it ends at 28, the record size.
    /// </summary>
    [FieldOffset(24)] public int m_nMode;
}

[StructLayout(LayoutKind.Explicit, Size = 16)]
internal unsafe struct __POSITION
{
    /// <summary>
    /// next leads to the following node and data points at the element the node holds. The 8-byte
    /// step gives each slot room for a 64-bit pointer.
    /// </summary>
    [FieldOffset(0)] public __POSITION* next;
    [FieldOffset(8)] public void* data;
}

[StructLayout(LayoutKind.Explicit, Size = 16)]
internal unsafe struct CObArray
{
    /// <summary>
    /// m_pData is a byte pointer, so indexing it steps one byte at a time, and an element's offset
    /// must be multiplied by the element size.
    /// </summary>
    [FieldOffset(4)] public sbyte* m_pData;
    [FieldOffset(12)] public int m_nSize;
}

[StructLayout(LayoutKind.Explicit, Size = 16)]
internal unsafe struct CDWordArray
{
    /// <summary>
    /// In this DWORD array, element i lies at m_pData + 4*i; element 3, for example, is at byte 12.
    /// m_nSize is the element count.
    /// </summary>
    [FieldOffset(4)] public sbyte* m_pData;
    [FieldOffset(12)] public int m_nSize;
}

[StructLayout(LayoutKind.Explicit, Size = 16)]
internal unsafe struct CDumbContainer2
{
    [FieldOffset(4)] public tagREG_NFEDPEC_RECEPCAO_RESUMONFE_NFSNFEPS* nElems;
    [FieldOffset(12)] public int nCount;
}

[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct CDumbContainer3
{
    /// <summary>
    /// pElems is typed, so pElems[i] steps by the 2432-byte retEvento record; element 2, for
    /// example, starts 4864 bytes in.
    /// </summary>
    [FieldOffset(4)] public tagREG_EVENTONF_RETEVENTO_NFSNFEPS* pElems;
    [FieldOffset(12)] public int nCount;
    [FieldOffset(16)] public int nMax;
}

[StructLayout(LayoutKind.Explicit, Size = 16)]
internal unsafe struct CDumbContainer5
{
    [FieldOffset(4)] public tagREG_NFE_MONTADOCUMENTO_DOCUMENTOPS* nElems;
    [FieldOffset(12)] public int nCount;
}

[StructLayout(LayoutKind.Explicit, Size = 16)]
internal unsafe struct CArrayCString
{
    /// <summary>
    /// pArray is an int at offset 12, where the other containers here keep their count.
    /// </summary>
    [FieldOffset(4)] public ATL.CString* pData;
    [FieldOffset(12)] public int pArray;
}

[StructLayout(LayoutKind.Explicit, Size = 16)]
internal unsafe struct CArrayMestreWebService
{
    /// <summary>
    /// CArrayMestreWebService2 below has an identical layout, so a pointer to either type reads the
    /// same fields.
    /// </summary>
    [FieldOffset(4)] public tagREG_MESTRE_WEBSERVICE_NFSNFEPS* pData;
    [FieldOffset(12)] public int pArray;
}

[StructLayout(LayoutKind.Explicit, Size = 16)]
internal unsafe struct CArrayMestreWebService2
{
    [FieldOffset(4)] public tagREG_MESTRE_WEBSERVICE_NFSNFEPS* pData;
    [FieldOffset(12)] public int pArray;
}

[StructLayout(LayoutKind.Explicit, Size = 12)]
internal unsafe struct CWKConfigFactory
{
    [FieldOffset(4)] public IWKCN_Filial* pFilial;
}

[StructLayout(LayoutKind.Explicit, Size = 8)]
internal unsafe struct CWKCN_EmpStringRetener
{
    [FieldOffset(0)] public void* m_pVector;
}

/// <summary>
/// No Size is given, so the size is where the last declared field ends: m_pBlocks at 20 plus the
/// size of a pointer.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal unsafe struct CPtrList
{
    [StructLayout(LayoutKind.Explicit)]
    internal unsafe struct CNode
    {
        /// <summary>
        /// Node links step by 4 bytes: pNext at 0, pPrev at 4, data at 8.
        /// </summary>
        [FieldOffset(0)] public CNode* pNext;
        [FieldOffset(4)] public CNode* pPrev;
        [FieldOffset(8)] public void* data;
    }

    /// <summary>
    /// A forward walk starts at m_pNodeHead and follows pNext; a backward walk starts at
    /// m_pNodeTail and follows pPrev.
    /// </summary>
    [FieldOffset(4)] public CNode* m_pNodeHead;
    [FieldOffset(8)] public CNode* m_pNodeTail;
    [FieldOffset(12)] public int m_nCount;
    [FieldOffset(16)] public CNode* m_pNodeFree;
    [FieldOffset(20)] public void* m_pBlocks;
}

/// <summary>
/// The NF-e web-service connection. Module1.ArquivosEAssinatura.cs takes it by value and reads its folders as strings: the
/// XML folder (@1204), the message folder (@1504) and the PFX file of the certificate (@1804); the
/// temporary folder is @904.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 2104)]
internal unsafe struct CConexaoWebServiceNFeBase
{
    /// <summary>
    /// m_szPathTemp is the only path without a string property below, so read it through its
    /// address.
    /// </summary>
    [FieldOffset(904)] public fixed sbyte m_szPathTemp[300];
    [FieldOffset(1204)] public fixed sbyte m_szPathXML[300];
    [FieldOffset(1504)] public fixed sbyte m_szPathMsg[300];
    [FieldOffset(1804)] public fixed sbyte m_szArquivoCertificado[300];

    /// <summary>
    /// fixed pins the buffer for the call, and new string(sbyte*) reads up to the first NUL, so
    /// each path must end within its 300 bytes. Every call builds a new string.
    /// </summary>
    public string m_sPathXML { get { fixed (sbyte* p = m_szPathXML) return new string(p); } }
    public string m_sPathMsg { get { fixed (sbyte* p = m_szPathMsg) return new string(p); } }
    public string m_sArquivoCertificado { get { fixed (sbyte* p = m_szArquivoCertificado) return new string(p); } }
}

/// <summary>
/// Reply of batch authorization and of its result. Module1.LerRetEnviNFe writes it by field name and Module1.LerRetConsReciNFe
/// by byte offset; each name sits on the offset of the same datum: nProt @3320, tMed @3328, cStat @3332,
/// protNFe cStat @3336, versao @3344, verAplic @3352, cMsg @3952, xMsg @4252, xMotivo @4552, cUF @4852,
/// dhRecbto @5152, nRec @5452, tpAmb @5752, protNFe Id/verAplic/chNFe/dhRecbto/digVal/xMotivo
/// @5753/6053/6353/6653/6953/7253, protNFe tpAmb @7553.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 7554)]
internal unsafe struct tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS
{
    [StructLayout(LayoutKind.Explicit, Size = 2432)]
    internal unsafe struct VersionamentoNFe
    {
        /// <summary>
        /// Versionamento spans bytes 3320 to 5751. By offset, req_centro_custo sits on the nProt
        /// slot at 3320, req_tpAmb on tMed at 3328, req_ced_orgao_erro on cStat at 3332 and
        /// itgna_ced_orgao_erro on protNFe cStat at 3336.
        /// </summary>
        [FieldOffset(0)] public long req_centro_custo;
        [FieldOffset(8)] public int req_tpAmb;
        [FieldOffset(12)] public int req_ced_orgao_erro;
        [FieldOffset(16)] public int itgna_ced_orgao_erro;
        /// <summary>
        /// Each of these single bytes starts a text area: 3320+1532 = 4852 (cUF), 3320+1832 = 5152
        /// (dhRecbto) and 3320+2132 = 5452 (nRec).
        /// </summary>
        [FieldOffset(1532)] public sbyte xDescMsgErroRecife;
        [FieldOffset(1832)] public sbyte xNomeTAGDescRespostaErro;
        [FieldOffset(2132)] public sbyte xNomeTAGDescRespostaErroRecife;
    }

    [StructLayout(LayoutKind.Explicit, Size = 1802)]
    internal unsafe struct IdentificacaoDFe
    {
        /// <summary>
        /// One-byte fields at 300-byte steps mark where text areas start. With the struct placed at
        /// 5752, cSigla1 lands on 5752 (tpAmb), cSubsistema1 on 5753 (protNFe Id) and avisc on 7553
        /// (protNFe tpAmb, the record's last byte).
        /// </summary>
        [FieldOffset(0)] public sbyte cSigla1;
        [FieldOffset(1)] public sbyte cSubsistema1;
        [FieldOffset(301)] public sbyte cSubsistema2;
        [FieldOffset(601)] public sbyte cTMPerio;
        [FieldOffset(901)] public sbyte cTMPerio2;
        [FieldOffset(1201)] public sbyte cDigito1;
        [FieldOffset(1501)] public sbyte cDigito2;
        [FieldOffset(1801)] public sbyte avisc;
    }

    /// <summary>
    /// Explicit layout lets the fields below overlap. A write through Versionamento changes
    /// VersaoXML at 3344 (24 bytes in) and xDescErro at 4552 (1232 bytes in), and a write to either
    /// of those changes Versionamento.
    /// </summary>
    [FieldOffset(0)] public tagREG_BASE_RET_NFSNFEPS m_pOpRetBase;
    [FieldOffset(3320)] public VersionamentoNFe Versionamento;
    [FieldOffset(3344)] public ushort VersaoXML;
    /// <summary>
    /// As a single byte, cOrgao is the first byte of the text at 3352, the slot listed above for
    /// verAplic.
    /// </summary>
    [FieldOffset(3352)] public sbyte cOrgao;
    [FieldOffset(4552)] public sbyte xDescErro;
    /// <summary>
    /// dfe_id spans bytes 5752 to 7553, so 5752+1802 = 7554 is the record size.
    /// </summary>
    [FieldOffset(5752)] public IdentificacaoDFe dfe_id;
}

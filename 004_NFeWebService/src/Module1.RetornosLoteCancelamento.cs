/*
 * Fills two native result records in place from NF-e reply XML: the batch receipt reply
 * (retConsReciNFe) and the cancellation reply (retCancNFe). Each reader asks Get_TipoXML for the
 * reply's schema type and version and picks a branch by version prefix. It then runs one XPath
 * lookup per field through SelecionarNo and writes the result at a fixed byte offset from the
 * record's start. Numbers are parsed with Convert, and text goes through CopiarTexto with a 300
 * size. The offset constants are the only link between a reply field and its place in the record,
 * so they must change together with the records' layouts. Neither reader clears the record first,
 * and every exception, including the one raised for an unknown schema, ends in
 * TrataExcecaoBasica2.
 */
using System;

internal partial class Module1
{
	/// <summary>
	/// These are byte offsets into the native record that pReg points at. They must match that
	/// record's layout exactly, because every write below goes to pReg plus an offset with no
	/// bounds check.
	/// </summary>
	private const int RetConsReciVersaoOffset = 3344;
	/// <summary>
	/// The batch tpAmb is one byte at 5752. That is the byte right after the 300-byte nRec field
	/// starting at 5452, and right before the first protocol text field at 5753.
	/// </summary>
	private const int RetConsReciTpAmbOffset = 5752;
	/// <summary>
	/// verAplic starts 8 bytes past the 2-byte version at 3344, and its 300 bytes run to 3651.
	/// </summary>
	private const int RetConsReciVerAplicOffset = 3352;
	/// <summary>
	/// The batch cStat is a 4-byte int filling 3332 to 3335, so it meets the protocol cStat at 3336
	/// with no gap.
	/// </summary>
	private const int RetConsReciCStatOffset = 3332;
	private const int RetConsReciXMotivoOffset = 4552;
	private const int RetConsReciCUFOffset = 4852;
	/// <summary>
	/// The header text fields sit at 3952 (cMsg), 4252 (xMsg), 4552 (xMotivo) and 4852 (cUF), 300
	/// bytes apart. Their order in the record is not the order in which the constants are declared.
	/// </summary>
	private const int RetConsReciCMsgOffset = 3952;
	private const int RetConsReciXMsgOffset = 4252;
	private const int RetConsReciNRecOffset = 5452;
	/// <summary>
	/// The protocol text fields chain from here in 300-byte steps: Id 5753, verAplic 6053, chNFe
	/// 6353, dhRecbto 6653, digVal 6953 and xMotivo 7253. The chain ends at 7552, just before the
	/// protocol tpAmb byte.
	/// </summary>
	private const int RetConsReciProtIdOffset = 5753;
	private const int RetConsReciProtTpAmbOffset = 7553;
	private const int RetConsReciProtVerAplicOffset = 6053;
	private const int RetConsReciProtChNFeOffset = 6353;
	private const int RetConsReciProtDhRecbtoOffset = 6653;
	/// <summary>
	/// The protocol number is stored as an 8-byte value at 3320, which fills bytes 3320 to 3327. It
	/// ends just before the 4-byte status fields at 3332 and 3336.
	/// </summary>
	private const int RetConsReciProtNProtOffset = 3320;
	private const int RetConsReciProtDigValOffset = 6953;
	private const int RetConsReciProtCStatOffset = 3336;
	/// <summary>
	/// The protocol xMotivo ends at 7552, so the protocol tpAmb byte at 7553 is the highest byte
	/// any receipt offset writes.
	/// </summary>
	private const int RetConsReciProtXMotivoOffset = 7253;

	/// <summary>
	/// The cancellation offsets index a different native record from the receipt offsets. Equal
	/// numbers in the two groups do not mean the same field.
	/// </summary>
	private const int RetCancVersaoOffset = 3336;
	/// <summary>
	/// The cancellation text fields chain from 3344 in 300-byte steps: Id, verAplic 3644, xMotivo
	/// 3944, cUF 4244, chNFe 4544 and dhRecbto 4844. The last of them ends at 5143, right before
	/// the tpAmb byte at 5144.
	/// </summary>
	private const int RetCancIdOffset = 3344;
	private const int RetCancTpAmbOffset = 5144;
	private const int RetCancVerAplicOffset = 3644;
	/// <summary>
	/// The 4-byte cancellation cStat fills 3328 to 3331. The 2-byte version at 3336 and the Id text
	/// at 3344 follow it.
	/// </summary>
	private const int RetCancCStatOffset = 3328;
	private const int RetCancXMotivoOffset = 3944;
	private const int RetCancCUFOffset = 4244;
	private const int RetCancChNFeOffset = 4544;
	private const int RetCancDhRecbtoOffset = 4844;
	/// <summary>
	/// The 8-byte protocol number at 3320 ends at 3327, right before the 4-byte cStat at 3328.
	/// </summary>
	private const int RetCancNProtOffset = 3320;

	/// <summary>
	/// Fills the batch receipt result record from a retConsReciNFe reply. The version branch is
	/// picked from the result of Get_TipoXML. A node that is absent leaves its field untouched, so the
	/// caller's earlier contents of the record survive. Only the first protNFe is read, even when
	/// the reply holds several. Any conversion failure jumps to the shared handler, and the fields
	/// after it stay as they were.
	/// </summary>
	internal unsafe static void LerRetConsReciNFe(CConexaoWebServiceNFeBase* c, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlElement, tagREG_NFERECEPCAOLOTE_RET_NFSNFEPS* pReg_nfe_ret)
	{
		// The schema check, the branch choice and every field write all run inside this try. Any
		// exception thrown by a step is therefore caught and passed to TrataExcecaoBasica2, not
		// raised to the caller.
		try
		{
			System.Xml.XmlNode xmlNode;
			// The record is handled as raw bytes so the offsets above can be added directly.
			byte* pReg = (byte*)pReg_nfe_ret;
			// This URI is passed with the prefix NFe to every lookup below, and each XPath step on
			// an element uses that prefix.
			string nfeNamespace = "http://www.portalfiscal.inf.br/nfe";
			// The returned m_iTipo decides whether anything is read at all, and m_Versao decides
			// which branch runs.
			CNFE_TipoXML cnfe_TipoXML = Module1.Get_TipoXML(*c, xmlElement);
			// Without a recognised schema type nothing is read, and the throw below sends the
			// failure to the shared handler.
			if (cnfe_TipoXML != null && cnfe_TipoXML.m_iTipo != 0)
			{
				// Every branch uses the same offsets. The branches differ only in which elements
				// they read.
				if (cnfe_TipoXML.m_Versao.StartsWith("3."))
				{
					// Because the path starts with /descendant::, retConsReciNFe matches at any
					// depth. The reply element may therefore sit under wrapper elements. Dots are
					// removed before parsing, so "4.00" is stored as 400 and "3.10" as 310. An
					// empty attribute, or one that gives more than 65535, throws and stops every
					// later field.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/@versao");
					if (xmlNode != null)
					{
						*(ushort*)(pReg + RetConsReciVersaoOffset) = System.Convert.ToUInt16(xmlNode.InnerText.Replace(".", ""));
					}

					// The value is parsed as Int32 and narrowed to one byte, so "1" stores 1. An
					// out-of-range value such as "200" wraps to -56 in an unchecked context
					// instead of failing.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:tpAmb");
					if (xmlNode != null)
					{
						*(sbyte*)(pReg + RetConsReciTpAmbOffset) = (sbyte)System.Convert.ToInt32(xmlNode.InnerText);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:verAplic");
					if (xmlNode != null)
					{
						// Text is copied into a 300-unit buffer at the offset. The fields here are
						// spaced 300 bytes apart, so that size is what keeps each field from
						// running into the next.
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciVerAplicOffset), 300u);
					}
					
					// Here nRec is read as a direct child of retConsReciNFe, not from under an
					// infRec element.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:nRec");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciNRecOffset), 300u);
					}
					
					// Convert.ToInt32 accepts surrounding whitespace and a sign, so " 104 " stores
					// 104. An empty cStat throws, and every field after it, including all protocol
					// fields, keeps its earlier value.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:cStat");
					if (xmlNode != null)
					{
						*(int*)(pReg + RetConsReciCStatOffset) = System.Convert.ToInt32(xmlNode.InnerText);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:xMotivo");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciXMotivoOffset), 300u);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:cUF");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciCUFOffset), 300u);
					}
					
					// cMsg and xMsg are read only in the 3.x and 2.x branches of this reader.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:cMsg");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciCMsgOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:xMsg");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciXMsgOffset), 300u);
					}

					// This writes the same field as the root version above. Because it comes
					// later, the record ends up holding the version of the first protNFe whenever
					// that attribute exists.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/@versao");
					if (xmlNode != null)
					{
						*(ushort*)(pReg + RetConsReciVersaoOffset) = System.Convert.ToUInt16(xmlNode.InnerText.Replace(".", ""));
					}

					// Every protocol path below repeats the same protNFe[1] step, so all protocol
					// fields come from one protNFe element and are not mixed across protocols.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/@Id");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtIdOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:tpAmb");
					if (xmlNode != null)
					{
						*(sbyte*)(pReg + RetConsReciProtTpAmbOffset) = (sbyte)System.Convert.ToInt32(xmlNode.InnerText);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:verAplic");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtVerAplicOffset), 300u);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:chNFe");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtChNFeOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:dhRecbto");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtDhRecbtoOffset), 300u);
					}

					// ToUInt64 rejects text such as "-1" with an OverflowException. The cast to
					// long then stores a value above long.MaxValue as a negative number rather
					// than failing.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:nProt");
					if (xmlNode != null)
					{
						*(long*)(pReg + RetConsReciProtNProtOffset) = (long)System.Convert.ToUInt64(xmlNode.InnerText);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:digVal");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtDigValOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:cStat");
					// The protocol status goes to its own slot at 3336, apart from the batch
					// status at 3332, so the caller can see both.
					if (xmlNode != null)
					{
						*(int*)(pReg + RetConsReciProtCStatOffset) = System.Convert.ToInt32(xmlNode.InnerText);
					}
					
					// The protocol xMotivo is the last field written. It is left as the caller had
					// it whenever any earlier conversion in the branch throws.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:xMotivo");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtXMotivoOffset), 300u);
					}
				}
				else if (cnfe_TipoXML.m_Versao.StartsWith("2."))
				{
					// This branch reads the same paths in the same order as the 3.x branch and
					// writes the same offsets, so 2.x and 3.x replies fill the record identically.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/@versao");
					if (xmlNode != null)
					{
						*(ushort*)(pReg + RetConsReciVersaoOffset) = System.Convert.ToUInt16(xmlNode.InnerText.Replace(".", ""));
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:tpAmb");
					if (xmlNode != null)
					{
						*(sbyte*)(pReg + RetConsReciTpAmbOffset) = (sbyte)System.Convert.ToInt32(xmlNode.InnerText);
					}
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:verAplic");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciVerAplicOffset), 300u);
					}
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:nRec");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciNRecOffset), 300u);
					}
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:cStat");
					if (xmlNode != null)
					{
						*(int*)(pReg + RetConsReciCStatOffset) = System.Convert.ToInt32(xmlNode.InnerText);
					}
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:xMotivo");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciXMotivoOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:cUF");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciCUFOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:cMsg");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciCMsgOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:xMsg");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciXMsgOffset), 300u);
					}

					// As in the 3.x branch, this overwrites the root version at 3344 whenever the
					// first protNFe carries a versao attribute.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/@versao");
					if (xmlNode != null)
					{
						*(ushort*)(pReg + RetConsReciVersaoOffset) = System.Convert.ToUInt16(xmlNode.InnerText.Replace(".", ""));
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/@Id");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtIdOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:tpAmb");
					if (xmlNode != null)
					{
						*(sbyte*)(pReg + RetConsReciProtTpAmbOffset) = (sbyte)System.Convert.ToInt32(xmlNode.InnerText);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:verAplic");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtVerAplicOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:chNFe");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtChNFeOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:dhRecbto");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtDhRecbtoOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:nProt");
					if (xmlNode != null)
					{
						*(long*)(pReg + RetConsReciProtNProtOffset) = (long)System.Convert.ToUInt64(xmlNode.InnerText);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:digVal");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtDigValOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:cStat");
					if (xmlNode != null)
					{
						*(int*)(pReg + RetConsReciProtCStatOffset) = System.Convert.ToInt32(xmlNode.InnerText);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:xMotivo");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtXMotivoOffset), 300u);
					}
				}
				else
				{
					// Versions other than 2.x and 3.x, such as "4.00", land here. This branch
					// reads no cMsg or xMsg, so the bytes at 3952 and 4252 keep whatever the
					// caller left there.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/@versao");
					if (xmlNode != null)
					{
						*(ushort*)(pReg + RetConsReciVersaoOffset) = System.Convert.ToUInt16(xmlNode.InnerText.Replace(".", ""));
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:tpAmb");
					if (xmlNode != null)
					{
						*(sbyte*)(pReg + RetConsReciTpAmbOffset) = (sbyte)System.Convert.ToInt32(xmlNode.InnerText);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:verAplic");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciVerAplicOffset), 300u);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:nRec");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciNRecOffset), 300u);
					}
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:cStat");
					if (xmlNode != null)
					{
						*(int*)(pReg + RetConsReciCStatOffset) = System.Convert.ToInt32(xmlNode.InnerText);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:xMotivo");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciXMotivoOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:cUF");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciCUFOffset), 300u);
					}

					// The first protNFe's version replaces the root version stored above, the same
					// as in the other two branches.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/@versao");
					if (xmlNode != null)
					{
						*(ushort*)(pReg + RetConsReciVersaoOffset) = System.Convert.ToUInt16(xmlNode.InnerText.Replace(".", ""));
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/@Id");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtIdOffset), 300u);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:tpAmb");
					if (xmlNode != null)
					{
						*(sbyte*)(pReg + RetConsReciProtTpAmbOffset) = (sbyte)System.Convert.ToInt32(xmlNode.InnerText);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:verAplic");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtVerAplicOffset), 300u);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:chNFe");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtChNFeOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:dhRecbto");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtDhRecbtoOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:nProt");
					if (xmlNode != null)
					{
						*(long*)(pReg + RetConsReciProtNProtOffset) = (long)System.Convert.ToUInt64(xmlNode.InnerText);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:digVal");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtDigValOffset), 300u);
					}
					
					// The protocol status still goes to 3336, apart from the batch status at 3332,
					// even in this branch.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:cStat");
					if (xmlNode != null)
					{
						*(int*)(pReg + RetConsReciProtCStatOffset) = System.Convert.ToInt32(xmlNode.InnerText);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retConsReciNFe/NFe:protNFe[1]/NFe:infProt/NFe:xMotivo");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetConsReciProtXMotivoOffset), 300u);
					}
				}
			}
			else
			{
				// This is raised only so the catch below reports it through the same path as parse
				// errors.
				throw new Exception("não foi possível identificar o Schema e a versão");
			}
		}
		catch (Exception ex)
		{
			// The cast works only if the result record begins with the base record layout that the
			// handler expects.
			Module1.TrataExcecaoBasica2(ex, c, (tagREG_BASE_RET_NFSNFEPS*)pReg_nfe_ret);
		}
	}

	/// <summary>
	/// Fills the cancellation result record from a retCancNFe reply, using the infCanc children.
	/// Absent nodes leave their fields untouched. The first conversion error stops parsing and goes
	/// to the shared handler.
	/// </summary>
	internal unsafe static void LerRetCancNFe(CConexaoWebServiceNFeBase* c, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement xmlElement, tagREG_NFECANCELAMENTO_RET_NFSNFEPS* pReg_nfe_ret)
	{
		// As in the receipt reader, the whole body sits in the try, so a failure at any step ends
		// in the handler with the earlier writes kept.
		try
		{
			System.Xml.XmlNode xmlNode;
			byte* pReg = (byte*)pReg_nfe_ret;
			string nfeNamespace = "http://www.portalfiscal.inf.br/nfe";
			// Only m_iTipo and the "2." prefix matter here. A null result or type 0 skips every
			// read.
			CNFE_TipoXML cnfe_TipoXML = Module1.Get_TipoXML(*c, xmlElement);
			if (cnfe_TipoXML != null && cnfe_TipoXML.m_iTipo != 0)
			{
				// Versions 2.x and every other version read the same paths into the same offsets.
				if (cnfe_TipoXML.m_Versao.StartsWith("2."))
				{
					// Version, Id and tpAmb are read before cStat. A bad tpAmb therefore leaves
					// the cancellation status at 3328 as the caller left it.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/@versao");
					if (xmlNode != null)
					{
						*(ushort*)(pReg + RetCancVersaoOffset) = System.Convert.ToUInt16(xmlNode.InnerText.Replace(".", ""));
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/@Id");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetCancIdOffset), 300u);
					}

					// The value is parsed as Int32 and narrowed to one byte, so "2" stores 2 and
					// values above 127 wrap instead of throwing.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:tpAmb");
					if (xmlNode != null)
					{
						*(sbyte*)(pReg + RetCancTpAmbOffset) = (sbyte)System.Convert.ToInt32(xmlNode.InnerText);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:verAplic");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetCancVerAplicOffset), 300u);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:cStat");
					if (xmlNode != null)
					{
						*(int*)(pReg + RetCancCStatOffset) = System.Convert.ToInt32(xmlNode.InnerText);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:xMotivo");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetCancXMotivoOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:cUF");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetCancCUFOffset), 300u);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:chNFe");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetCancChNFeOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:dhRecbto");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetCancDhRecbtoOffset), 300u);
					}
					
					// nProt is read last, so it is written only after every earlier conversion has
					// succeeded. Text with letters, or a negative value, throws here after all the
					// text fields have been copied.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:nProt");
					if (xmlNode != null)
					{
						*(long*)(pReg + RetCancNProtOffset) = (long)System.Convert.ToUInt64(xmlNode.InnerText);
					}

				}
				else
				{
					// A version such as "3.10" also takes this branch, since this reader has no
					// separate 3.x case.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/@versao");
					if (xmlNode != null)
					{
						*(ushort*)(pReg + RetCancVersaoOffset) = System.Convert.ToUInt16(xmlNode.InnerText.Replace(".", ""));
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/@Id");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetCancIdOffset), 300u);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:tpAmb");
					if (xmlNode != null)
					{
						*(sbyte*)(pReg + RetCancTpAmbOffset) = (sbyte)System.Convert.ToInt32(xmlNode.InnerText);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:verAplic");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetCancVerAplicOffset), 300u);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:cStat");
					if (xmlNode != null)
					{
						*(int*)(pReg + RetCancCStatOffset) = System.Convert.ToInt32(xmlNode.InnerText);
					}
					
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:xMotivo");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetCancXMotivoOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:cUF");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetCancCUFOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:chNFe");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetCancChNFeOffset), 300u);
					}

					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:dhRecbto");
					if (xmlNode != null)
					{
						Module1.CopiarTexto(xmlNode.InnerText, (sbyte*)(pReg + RetCancDhRecbtoOffset), 300u);
					}

					// As in the 2.x branch, a number above long.MaxValue is stored as a negative
					// long through the unchecked cast.
					xmlNode = Module1.SelecionarNo(xmlDoc, xmlElement, "NFe", nfeNamespace, "/descendant::NFe:retCancNFe/NFe:infCanc/NFe:nProt");
					if (xmlNode != null)
					{
						*(long*)(pReg + RetCancNProtOffset) = (long)System.Convert.ToUInt64(xmlNode.InnerText);
					}
				}
			}
			else
			{
				// Sends an unidentified schema or version through the shared handler, the same way
				// as a parse failure.
				throw new Exception("não foi possível identificar o Schema e a versão");
			}
		}
		catch (Exception ex)
		{
			// The handler receives the record through its base layout, so this record must start
			// with that layout.
			Module1.TrataExcecaoBasica2(ex, c, (tagREG_BASE_RET_NFSNFEPS*)pReg_nfe_ret);
		}
	}
}

/*
 * Gives Module1 managed versions of CRT string copies, COM memory and BSTR calls, and Win32 file
 * and clock calls, keeping their return conventions (errno codes, BOOL as 1 or 0) so their callers
 * work unchanged. It also reads NF-e and CT-e event XML into fixed-size records, copies an
 * exception into a reply record's head, escapes text for XML and HTML, and checks print-rule
 * conditions. The event readers share ObterTextoNo, which treats a missing node and an empty one
 * alike, so a record field is only written when the XML has a value for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

/// <summary>
/// Module1 members that the code calls and that are not in the repository, written in managed code:
/// the CRT/Win32/COM calls that running code makes, and the library's own missing steps.
/// </summary>
internal unsafe partial class Module1
{
	/// <summary>
	/// The CRT errno values returned by the copy helpers below, with 0 meaning success.
	/// </summary>
	private const int EINVAL = 22, ERANGE = 34, STRUNCATE = 80;
	/// <summary>
	/// As a count, this value asks strncpy_s to truncate instead of failing.
	/// </summary>
	private const uint _TRUNCATE = 0xFFFFFFFF;
	/// <summary>
	/// Wait results with their Win32 values.
	/// </summary>
	internal const int WAIT_OBJECT_0 = 0;
	internal const int WAIT_TIMEOUT = 258;

	/// <summary>CRT strncpy_s: count _TRUNCATE copies what fits and ends the text at size-1.</summary>
	internal static int strncpy_s(sbyte* strDest, uint numberOfElements, sbyte* strSource, uint count)
	{
		// Nothing is written when the destination is null or has no room.
		if (strDest == null || numberOfElements == 0) return EINVAL;
		// A null source clears the destination to empty text before failing.
		if (strSource == null) { *strDest = 0; return EINVAL; }
		// n is the source length, capped at count.
		uint n = 0;
		while (n < count && strSource[n] != 0) n++;
		// Text of n characters needs n+1 slots with its terminator, so n equal to the size already
		// does not fit.
		if (n >= numberOfElements)
		{
			// Example: size 5, source "abcdef": with _TRUNCATE, "abcd" is kept and STRUNCATE
			// returned; with any other count, the destination becomes empty and ERANGE is
			// returned.
			if (count != _TRUNCATE) { *strDest = 0; return ERANGE; }
			Buffer.MemoryCopy(strSource, strDest, numberOfElements, numberOfElements - 1);
			strDest[numberOfElements - 1] = 0;
			return STRUNCATE;
		}
		// The text fits, so it is copied whole and terminated right after it.
		Buffer.MemoryCopy(strSource, strDest, numberOfElements, n);
		strDest[n] = 0;
		return 0;
	}

	internal static int strcpy_s(sbyte* strDest, uint numberOfElements, sbyte* strSource)
	{
		// The count equals the size, so a source with size or more characters gives ERANGE and an
		// empty destination instead of a truncated copy.
		return strncpy_s(strDest, numberOfElements, strSource, numberOfElements);
	}

	internal static int _mbsncpy_s(byte* strDest, uint numberOfElements, byte* strSource, uint count)
	{
		// Counts and copies bytes, so a multibyte character can be split at the limit.
		return strncpy_s((sbyte*)strDest, numberOfElements, (sbyte*)strSource, count);
	}

	internal static int memmove_s(void* dest, uint numberOfElements, void* src, uint count)
	{
		// A zero count succeeds even with null pointers.
		if (count == 0) return 0;
		if (dest == null || src == null) return EINVAL;
		// Nothing is copied when count exceeds the destination size.
		if (count > numberOfElements) return ERANGE;
		Buffer.MemoryCopy(src, dest, numberOfElements, count);
		return 0;
	}

	internal static void CoTaskMemFree(void* pv)
	{
		Marshal.FreeCoTaskMem((IntPtr)pv);
	}

	/// <summary>A 32-bit value cannot hold a pointer here (64-bit): x86-only code.</summary>
	internal static void CoTaskMemFree(uint pv)
	{
		// Always throws: a 32-bit value cannot carry a 64-bit pointer.
		throw new PlatformNotSupportedException("Ponteiro de 32 bits");
	}

	/// <summary>
	/// Always throws, as the 32-bit CoTaskMemFree does.
	/// </summary>
	internal static void LiberarMemoria(uint p)
	{
		throw new PlatformNotSupportedException("Ponteiro de 32 bits");
	}

	internal static void SysFreeString(char* bstr)
	{
		// Frees a BSTR such as the ones A2WBSTR returns.
		Marshal.FreeBSTR((IntPtr)bstr);
	}

	internal static char* A2WBSTR(sbyte* lp, int nLen)
	{
		// A negative nLen reads up to the terminator; otherwise exactly nLen bytes are taken,
		// embedded zeros included. The caller frees the result with SysFreeString.
		return (char*)Marshal.StringToBSTR(nLen < 0 ? new string(lp) : new string(lp, 0, nLen));
	}

	internal static void LancarExcecaoHResult(int hr)
	{
		// Throws only for failure HRESULTs; a success code returns without effect.
		Marshal.ThrowExceptionForHR(hr);
	}

	internal static uint GetTickCount()
	{
		// Environment.TickCount is a signed millisecond count; the cast keeps its bits, so it
		// climbs past int.MaxValue and wraps to zero after about 49.7 days, like Win32
		// GetTickCount.
		return (uint)Environment.TickCount;
	}

	internal static uint GetLastError()
	{
		// Only reflects P/Invoke calls declared with SetLastError; the managed file helpers here
		// do not set it.
		return (uint)Marshal.GetLastWin32Error();
	}

	internal static int CopyFileA(sbyte* lpExistingFileName, sbyte* lpNewFileName, int bFailIfExists)
	{
		// A nonzero bFailIfExists means no overwrite; any exception turns into the Win32-style 0.
		try { File.Copy(new string(lpExistingFileName), new string(lpNewFileName), bFailIfExists == 0); return 1; }
		catch (Exception) { return 0; }
	}

	internal static int CreateDirectoryA(sbyte* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes)
	{
		string path = new string(lpPathName);
		// An existing directory counts as failure, as in Win32; the security attributes are not
		// used.
		if (Directory.Exists(path)) return 0;
		// Missing parent directories are created too.
		try { Directory.CreateDirectory(path); return 1; }
		catch (Exception) { return 0; }
	}

	internal static int DeleteFileA(sbyte* lpFileName)
	{
		string path = new string(lpFileName);
		// A missing file gives 0 without raising anything.
		if (!File.Exists(path)) return 0;
		try { File.Delete(path); return 1; }
		catch (Exception) { return 0; }
	}

	internal static void AfxThrowArchiveException(int cause, int fileName)
	{
		// The int file name is dropped; the exception is raised with a null name.
		AfxThrowArchiveException(cause, (sbyte*)null);
	}

	/// <summary>
	/// The pointer file name is likewise not passed on.
	/// </summary>
	internal static void AfxThrowArchiveException(int cause, void* fileName)
	{
		AfxThrowArchiveException(cause, (sbyte*)null);
	}

	/// <summary>Puts an exception's code and text into the reply record's head.</summary>
	internal static void TrataExcecaoBasica2(Exception ex, CConexaoWebServiceNFeBase* c, tagREG_BASE_RET_NFSNFEPS* pRegRetorno)
	{
		(*pRegRetorno).iCodigo = ex.HResult;
		// The text is cut to the 300-element field; a nonzero iCodigo is what makes
		// WebServices.Mostrar print the "erro:" line.
		CopiarTexto(ex.Message, (*pRegRetorno).sMensagem, 300u);
	}

	/// <summary>What goes before the envEvento element of an event request: the XML declaration.</summary>
	internal static string ObterDeclaracaoXml(CConexaoWebServiceNFeBase* c)
	{
		// Single-quoted attributes; the connection does not change the result.
		return "<?xml version='1.0' encoding='UTF-8'?>";
	}

	/// <summary>Escapes free text for an XML element: quotes when bAspas, the markup characters when bMarcacao.</summary>
	internal static string EscaparTextoXml(string sTexto, bool bAspas, bool bMarcacao)
	{
		// Null passes through unchanged.
		if (sTexto == null) return null;
		// "&" is replaced first so the entities made for "<" and ">" are not escaped again: "a<b &
		// c" becomes "a&lt;b &amp; c".
		if (bMarcacao) sTexto = sTexto.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
		if (bAspas) sTexto = sTexto.Replace("\"", "&quot;").Replace("'", "&apos;");
		return sTexto;
	}

	/// <summary>
	/// Returns null for both a missing node and an empty one, which is what lets the readers below
	/// skip the field.
	/// </summary>
	private static string ObterTextoNo(XmlDocument xmlDoc, XmlElement xmlElement, string sPrefixo, string sNamespace, string sCaminho)
	{
		XmlNode node = SelecionarNo(xmlDoc, xmlElement, sPrefixo, sNamespace, sCaminho);
		// Callers treat null as "leave the field as it is".
		return (node != null && !string.IsNullOrEmpty(node.InnerText)) ? node.InnerText : null;
	}

	/// <summary>Copies an NF-e event's infEvento into its record, like LerRetEventoNFe does for retEvento.</summary>
	internal static void LerEventoNFe(CConexaoWebServiceNFeBase* c, XmlDocument xmlDoc, XmlElement xmlElement, tagREG_EVENTONF_INFEVENTO_NFSNFEPS* pRegEvento)
	{
		// Each field is written only when the XML has a value; the others keep what the record
		// held.
		const string ns = "http://www.portalfiscal.inf.br/nfe";
		string s;
		// "1.00" loses its dot and is stored as 100; a value that does not parse throws.
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./@versao")) != null) pRegEvento->versao = Convert.ToUInt16(s.Replace(".", ""));
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/@Id")) != null) CopiarTexto(s, pRegEvento->Id, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:cOrgao")) != null) pRegEvento->cOrgao = Convert.ToInt16(s);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:tpAmb")) != null) pRegEvento->tpAmb = Convert.ToSByte(s);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:CNPJ")) != null) CopiarTexto(s, pRegEvento->CNPJ, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:CPF")) != null) CopiarTexto(s, pRegEvento->CPF, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:chNFe")) != null) CopiarTexto(s, pRegEvento->chNFe, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:dhEvento")) != null) CopiarTexto(s, pRegEvento->dhEvento, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:tpEvento")) != null) pRegEvento->tpEvento = Convert.ToInt32(s);
		// nSeqEvento must fit a byte, or Convert.ToByte throws.
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:nSeqEvento")) != null) pRegEvento->nSeqEvento = Convert.ToByte(s);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:verEvento")) != null) CopiarTexto(s, pRegEvento->verEvento, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:detEvento/NFe:descEvento")) != null) CopiarTexto(s, pRegEvento->descEvento, 300);
		// xCorrecao is copied into a 1001-element field; the other text fields hold 300.
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:detEvento/NFe:xCorrecao")) != null) CopiarTexto(s, pRegEvento->xCorrecao, 1001);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:detEvento/NFe:xCondUso")) != null) CopiarTexto(s, pRegEvento->xCondUso, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:detEvento/NFe:nProt")) != null) CopiarTexto(s, pRegEvento->nProt, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "NFe", ns, "./NFe:infEvento/NFe:detEvento/NFe:xJust")) != null) CopiarTexto(s, pRegEvento->xJust, 300);
	}

	/// <summary>Copies a CT-e event's infEvento into its record, like LerRetEventoCTe does for retEventoCTe.</summary>
	internal static void LerEventoCTe(CConexaoWebServiceNFeBase* c, XmlDocument xmlDoc, XmlElement xmlElement, tagREG_EVENTOCT_INFEVENTO_NFSNFEPS* pRegEvento)
	{
		// Same scheme as LerEventoNFe, in the CT-e namespace and with the CT-e record's field
		// names.
		const string ns = "http://www.portalfiscal.inf.br/cte";
		string s;
		// "3.00" would be stored as 300.
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "CTe", ns, "./@versao")) != null) pRegEvento->vs_versao = Convert.ToUInt16(s.Replace(".", ""));
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "CTe", ns, "./CTe:infEvento/@Id")) != null) CopiarTexto(s, pRegEvento->msg_Id, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "CTe", ns, "./CTe:infEvento/CTe:cOrgao")) != null) pRegEvento->em_cOrgao = Convert.ToInt16(s);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "CTe", ns, "./CTe:infEvento/CTe:tpAmb")) != null) pRegEvento->em_tpAmbiente = Convert.ToSByte(s);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "CTe", ns, "./CTe:infEvento/CTe:CNPJ")) != null) CopiarTexto(s, pRegEvento->msg_CNPJ, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "CTe", ns, "./CTe:infEvento/CTe:chCTe")) != null) CopiarTexto(s, pRegEvento->msg_chCTe, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "CTe", ns, "./CTe:infEvento/CTe:dhEvento")) != null) CopiarTexto(s, pRegEvento->msg_dhEvento, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "CTe", ns, "./CTe:infEvento/CTe:tpEvento")) != null) pRegEvento->ul_tpEvento = Convert.ToInt32(s);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "CTe", ns, "./CTe:infEvento/CTe:nSeqEvento")) != null) pRegEvento->em_nSeqEvento = Convert.ToByte(s);
		// The detEvento fields use "//", so they are found at any depth below detEvento, such as
		// inside a nested event element.
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "CTe", ns, "./CTe:infEvento/CTe:detEvento//CTe:descEvento")) != null) CopiarTexto(s, pRegEvento->msg_descEvento, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "CTe", ns, "./CTe:infEvento/CTe:detEvento//CTe:nProt")) != null) CopiarTexto(s, pRegEvento->msg_nProt, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "CTe", ns, "./CTe:infEvento/CTe:detEvento//CTe:xJust")) != null) CopiarTexto(s, pRegEvento->msg_xJust, 300);
		if ((s = ObterTextoNo(xmlDoc, xmlElement, "CTe", ns, "./CTe:infEvento/CTe:detEvento//CTe:xCondUso")) != null) CopiarTexto(s, pRegEvento->msg_xCondUso, 300);
	}

	/// <summary>The bytes of the connection's certificate (its PFX file); the password is sServicoSEFAZ.</summary>
	internal static byte[] GetCertificado(CConexaoWebServiceNFeBase c, ref tagREG_REG_WSDL_CFG_NFSNFEPS pRegWSDL)
	{
		// The whole PFX file is read on each call; the path comes from the connection's
		// m_sArquivoCertificado.
		return File.ReadAllBytes(c.m_sArquivoCertificado);
	}

	/// <summary>A print-rule condition holds when it lists no value or one of its values is in the invoice.</summary>
	internal static int VerificarCondicao(CNFeWKBase* self, XmlNodeList condicoes, XmlNodeList valores)
	{
		// A condition with no values always holds, whatever the invoice has.
		if (condicoes.Count == 0) return 1;
		foreach (XmlNode condicao in condicoes)
			foreach (XmlNode valor in valores)
				if (condicao.InnerText == valor.InnerText) return 1;
		return 0;
	}

	/// <summary>Text made safe to show inside an HTML message.</summary>
	internal static string EscaparTextoHtml(CNFeWKBase* self, string sTexto, bool bQuebrasDeLinha, bool bEspacos)
	{
		// Encoded first, so the "&" of the entities added below is not escaped again.
		string s = System.Net.WebUtility.HtmlEncode(sTexto);
		if (bEspacos) s = s.Replace(" ", "&nbsp;");
		// "\r\n" is replaced before "\n", so a Windows line break gives one <br> and not two.
		if (bQuebrasDeLinha) s = s.Replace("\r\n", "<br>").Replace("\n", "<br>");
		return s;
	}

	// Certificate choice: not reached by any job here.
	internal static X509Certificate2 ObterCertificado(CNFECertificados* c, ushort iCertificado, int iOpcao) { throw new NotImplementedException("edu"); }
}

internal static class CArchiveException
{
	/// <summary>
	/// The archive-exception cause code for end of file.
	/// </summary>
	internal const int endOfFile = 3;
}

/// <summary>Native copy/destroy helpers of CAutoChar (the native half, not in the repository).</summary>
internal static unsafe class NativeHelpers
{
	/// <summary>
	/// The library is loaded on the first call to either entry point.
	/// </summary>
	[DllImport("NFLNFe.Nativo.dll")]
	internal static extern void CAutoCharCopyConstruct(CAutoChar* c, CAutoChar* e);

	[DllImport("NFLNFe.Nativo.dll")]
	internal static extern void CAutoCharDestroy(CAutoChar* c);
}

/// <summary>NF-e status codes (cStat) of the authorized and the denied invoices.</summary>
internal static class NFFunctions
{
	internal static bool stbNFAutorizada_1(int cStat)
	{
		// cStat 100 or 150 counts as authorized; every other value does not.
		return cStat == 100 || cStat == 150;
	}

	internal static bool stbNFe_NFAutorizada_e_DenegadaOuUsoDenegado(int cStat)
	{
		// Only these four cStat values count as denied.
		return cStat == 110 || cStat == 301 || cStat == 302 || cStat == 303;
	}
}

namespace Evento
{
	internal static class EventoNFe
	{
		internal static class TpSchema
		{
			/// <summary>
			/// Zero stands for no schema.
			/// </summary>
			internal const int schNone = 0;
		}
	}
}

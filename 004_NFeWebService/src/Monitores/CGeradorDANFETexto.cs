// STAND-IN, not the product's DANFE: the DANFE layout engine (CGeradorRelDANFE over the native CWKDFCLay,
// not in the repository) is a renderer and is not rebuilt. This plain stand-in lets the printing
// monitor run: it writes the main fields of the authorized NF-e as text to a file, headed by the print
// options that the print rules chose (printer, copies, tray, layout, file type); it draws no layout and
// sends nothing to a printer.
using System;
using System.IO;
using System.Text;
using System.Xml;

internal static unsafe class CGeradorDANFETexto
{
	/// <summary>Bytes of the print-options record (tagREG_GERADANFE_NFSNFEPS) that the host allocates.</summary>
	internal const int TamanhoRegistro = 5252;

	/// <summary>Writes the text DANFE of an nfeProc to sArquivo; returns a line that says where and how.</summary>
	internal static string Gerar(XmlDocument proc, tagREG_GERADANFE_NFSNFEPS* pReg, string sArquivo)
	{
		byte* r = (byte*)pReg;
		string sImpressora = new string((sbyte*)(r + 4352)), sLeiaute = new string((sbyte*)(r + 4052));
		int iTipoArquivo = *(int*)(r + 4044), iCopias = *(int*)(r + 4022);
		ushort iBandeja = *(ushort*)(r + 4026);
		string Campo(string xpath) => Module1.SelecionarNo(proc, "NFe", Module1.NameSpaceNFe(), xpath)?.InnerText ?? "";

		var t = new StringBuilder();
		t.AppendLine("DANFE (substituto em texto; o gerador de leiaute não faz parte deste repositório)");
		t.AppendFormat("Impressora: {0}  Cópias: {1}  Bandeja: {2}  Leiaute: {3}  Tipo de arquivo: {4}\r\n", sImpressora.Length > 0 ? sImpressora : "(padrão)", iCopias, iBandeja, sLeiaute, iTipoArquivo);
		t.AppendFormat("Chave de acesso: {0}\r\n", Campo("//NFe:protNFe/NFe:infProt/NFe:chNFe"));
		t.AppendFormat("NF-e nº {0}  Série {1}  Emissão {2}  {3}\r\n", Campo("//NFe:ide/NFe:nNF"), Campo("//NFe:ide/NFe:serie"), Campo("//NFe:ide/NFe:dhEmi"), Campo("//NFe:ide/NFe:natOp"));
		t.AppendFormat("Emitente: {0}  CNPJ {1}\r\n", Campo("//NFe:emit/NFe:xNome"), Campo("//NFe:emit/NFe:CNPJ"));
		t.AppendFormat("Destinatário: {0}  CNPJ/CPF {1}{2}\r\n", Campo("//NFe:dest/NFe:xNome"), Campo("//NFe:dest/NFe:CNPJ"), Campo("//NFe:dest/NFe:CPF"));
		foreach (XmlNode prod in Module1.SelecionarNos(proc, proc.DocumentElement, "NFe", Module1.NameSpaceNFe(), "//NFe:det/NFe:prod"))
			t.AppendFormat("  {0} {1}  {2} {3} x {4} = {5}\r\n", prod["cProd"]?.InnerText, prod["xProd"]?.InnerText, prod["qCom"]?.InnerText, prod["uCom"]?.InnerText, prod["vUnCom"]?.InnerText, prod["vProd"]?.InnerText);
		t.AppendFormat("Valor total da nota: {0}\r\n", Campo("//NFe:total/NFe:ICMSTot/NFe:vNF"));
		t.AppendFormat("Protocolo de autorização: {0} {1}\r\n", Campo("//NFe:protNFe/NFe:infProt/NFe:nProt"), Campo("//NFe:protNFe/NFe:infProt/NFe:dhRecbto"));
		var texto = t.ToString();
		using (var w = new StreamWriter(sArquivo, false, new UTF8Encoding(false)))
			for (int i = 0; i < Math.Max(iCopias, 1); i++)
				w.Write(texto);
		return string.Format("DANFE em {0} ({1} cópia(s), impressora {2})", sArquivo, Math.Max(iCopias, 1), sImpressora.Length > 0 ? sImpressora : "padrão");
	}
}

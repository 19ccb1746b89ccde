/*
 * Checks that Module1.ValidarXML picks the schema file from the document's type and version and
 * reports failures as text. Each test opens a Dados, passes its connection and a sample document's
 * root element, and then checks the boolean result and the error text. An error report starts with
 * the schema file name and gives the line, column and backslash-separated element path. A document
 * whose type cannot be recognised makes the call throw instead of returning false.
 */
using System;
using Xunit;

namespace NFeWebService.Tests
{
    /// <summary>
    /// The class is unsafe because Dados.Conexao is a pointer handed straight to ValidarXML.
    /// </summary>
    public unsafe class ValidacaoTests
    {
        [Fact]
        public void NFeValidaPassaNoEsquemaEscolhidoPeloTipo()
        {
            using (var dados = new Dados())
            {
                Assert.True(Module1.ValidarXML(dados.Conexao, Dados.Ler("nfe.xml").DocumentElement, out string erros));
                // On success the out text is empty, not null.
                Assert.Equal("", erros);
            }
        }

        [Fact]
        public void NFeInvalidaDaLinhaColunaECaminhoDoElemento()
        {
            using (var dados = new Dados())
            {
                // The first Replace puts a value into cUF that the schema refuses. The second adds
                // a line break after the ide tag, which the expected "Linha: 2" depends on.
                var doc = Dados.Ler("nfe.xml", x => x.Replace("<cUF>43</cUF>", "<cUF>99</cUF>").Replace("<ide>", "<ide>\n  "));
                Assert.False(Module1.ValidarXML(dados.Conexao, doc.DocumentElement, out string erros));
                Assert.StartsWith("Arquivo SCHEMA: ", erros);
                Assert.Contains("nfe_v4.00.xsd", erros);
                Assert.Contains("ERROR Linha: 2, Coluna: ", erros);
                // The path runs from the root NFe down to the failing element and ends with CRLF.
                Assert.Contains("Caminho: NFe\\infNFe\\ide\\cUF\r\n", erros);
            }
        }

        [Fact]
        public void DocumentoDeTipoDesconhecidoNaoEValidado()
        {
            using (var dados = new Dados())
            {
                var doc = Dados.Ler("nfse.xml");
                // An unrecognised root throws, with this exact message, instead of returning false
                // with text.
                var ex = Assert.Throws<Exception>(() => Module1.ValidarXML(dados.Conexao, doc.DocumentElement, out string erros));
                Assert.Equal("não foi possível identificar o Schema e a versão", ex.Message);
            }
        }

        [Fact]
        public void VersaoSemEsquemaRelataOArquivoQueFalta()
        {
            using (var dados = new Dados())
            {
                // With only the version changed, the document is still recognised. The lookup then
                // names nfe_v3.10.xsd and the call returns false rather than throwing.
                var doc = Dados.Ler("nfe.xml", x => x.Replace("versao=\"4.00\"", "versao=\"3.10\""));
                Assert.False(Module1.ValidarXML(dados.Conexao, doc.DocumentElement, out string erros));
                Assert.StartsWith("Arquivo SCHEMA: ", erros);
                Assert.Contains("nfe_v3.10.xsd", erros);
            }
        }
    }
}

/*
 * Signs the sample NF-e with a client certificate through Module1 and checks the result with
 * SignedXml. The checks cover where the reference points, where the signature sits, that it
 * verifies and passes schema validation, and that it stops verifying once the content changes.
 * Other tests cover accented text, signing each NF-e inside a batch, signing again, and the errors
 * for a certificate without a private key and for a tag without an Id. Reading Dados.Conexao, a
 * pointer, needs the unsafe context.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace NFeWebService.Tests
{
    public unsafe class AssinaturaTests
    {
        /// <summary>
        /// Loaded from the repository's stubs folder with MachineKeySet, and each call gives a new
        /// certificate object.
        /// </summary>
        private static X509Certificate2 Certificado() =>
            new X509Certificate2(File.ReadAllBytes(Dados.Certificado("cliente.pfx")), "1234", X509KeyStorageFlags.MachineKeySet);

        private static bool Confere(XmlDocument doc, X509Certificate2 certificado)
        {
            var assinatura = new SignedXml(doc);
            assinatura.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            // With true as the second argument, only the signature is checked against the
            // certificate's key, and the certificate chain is not validated. Only the first
            // Signature in the document is examined.
            return assinatura.CheckSignature(certificado, true);
        }

        [Fact]
        public void NFeAssinadaComOCertificadoConfereEContinuaValida()
        {
            using (var dados = new Dados())
            {
                var doc = Dados.Ler("nfe.xml");
                X509Certificate2 certificado = Certificado();
                Module1.AssinarDocumento(dados.Conexao, doc, certificado);

                var referencia = (XmlElement)doc.GetElementsByTagName("Reference", SignedXml.XmlDsigNamespaceUrl)[0];
                // The URI is "#" followed by the Id of the sample's infNFe.
                Assert.Equal("#NFe43261212345678000195550010000001231000001238", referencia.GetAttribute("URI"));
                Assert.Equal("NFe", doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0].ParentNode.Name);
                Assert.True(Confere(doc, certificado));
                Assert.True(Module1.ValidarXML(dados.Conexao, doc.DocumentElement, out string erros), erros);

                // Changing one value inside the signed element breaks the check, which shows that
                // the signed content includes it.
                doc.GetElementsByTagName("vProd")[0].InnerText = "16.00";
                Assert.False(Confere(doc, certificado));
            }
        }

        [Fact]
        public void AssinarETirarAAssinaturaDoTextoMantemOsAcentos()
        {
            string texto = File.ReadAllText(Dados.Arquivo("nfe.xml")).Replace("EMPRESA TESTE LTDA", "EMPRESA SÃO JOÃO LTDA");
            string assinado = Module1.AssinarTag(texto, Certificado(), "infNFe", false);
            // Whitespace is kept so the loaded text is exactly what was signed, since reformatting
            // it would change the digest.
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(assinado);
            Assert.Equal("EMPRESA SÃO JOÃO LTDA", doc.GetElementsByTagName("xNome")[0].InnerText);
            Assert.True(Confere(doc, Certificado()));
            string semAssinatura = Module1.RemoverAssinaturas(assinado);
            Assert.Contains("<xNome>EMPRESA SÃO JOÃO LTDA</xNome>", semAssinatura);
            Assert.DoesNotContain("Signature", semAssinatura);
        }

        [Fact]
        public void CadaNFeDoLoteAssinaOProprioId()
        {
            const string lote = "<enviNFe xmlns=\"http://www.portalfiscal.inf.br/nfe\"><NFe><infNFe Id=\"NFeA\"><x>1</x></infNFe></NFe><NFe><infNFe Id=\"NFeB\"><x>2</x></infNFe></NFe></enviNFe>";
            var doc = new XmlDocument();
            doc.LoadXml(lote);
            // No connection is given here, and ChildNodes[1] is the second NFe, so only its infNFe
            // is signed.
            Module1.AssinarElemento(null, doc, (XmlElement)doc.DocumentElement.ChildNodes[1], "infNFe", "http://www.portalfiscal.inf.br/nfe", Certificado());
            Assert.Equal("#NFeB", ((XmlElement)doc.GetElementsByTagName("Reference", SignedXml.XmlDsigNamespaceUrl)[0]).GetAttribute("URI"));
            Assert.True(Confere(doc, Certificado()));

            // Given NFe as the parent tag, AssinarTag signs the infNFe inside both NFe, with one
            // Reference each in document order.
            doc.LoadXml(Module1.AssinarTag(lote, Certificado(), "NFe", "infNFe", false));
            XmlNodeList referencias = doc.GetElementsByTagName("Reference", SignedXml.XmlDsigNamespaceUrl);
            Assert.Equal(new[] { "#NFeA", "#NFeB" }, new[] { ((XmlElement)referencias[0]).GetAttribute("URI"), ((XmlElement)referencias[1]).GetAttribute("URI") });
        }

        [Fact]
        public void AssinarDeNovoTrocaAAssinaturaMasDuasAssinaturasSaoRecusadas()
        {
            using (var dados = new Dados())
            {
                var doc = Dados.Ler("nfe.xml");
                X509Certificate2 certificado = Certificado();
                Module1.AssinarDocumento(dados.Conexao, doc, certificado);
                // A second signing replaces the first signature rather than adding one.
                Module1.AssinarDocumento(dados.Conexao, doc, certificado);
                Assert.Equal(1, doc.GetElementsByTagName("Signature").Count);
                Assert.True(Confere(doc, certificado));

                // The two copies appended make three Signature elements, and signing is then
                // refused with an exception.
                doc.DocumentElement.AppendChild(doc.GetElementsByTagName("Signature")[0].CloneNode(true));
                doc.DocumentElement.AppendChild(doc.GetElementsByTagName("Signature")[0].CloneNode(true));
                var ex = Assert.Throws<Exception>(() => Module1.AssinarDocumento(dados.Conexao, doc, certificado));
                Assert.Equal("nfe ja foi assinada", ex.Message);
            }
        }

        [Fact]
        public void CertificadoSemChavePrivadaERecusado()
        {
            using (var dados = new Dados())
            {
                // RawData holds only the public certificate, so this copy has no private key.
                var semChave = new X509Certificate2(Certificado().RawData);
                var ex = Assert.Throws<Exception>(() => Module1.AssinarDocumento(dados.Conexao, Dados.Ler("nfe.xml"), semChave));
                Assert.Equal("Certificado Digital deve possuir chave privada.", ex.Message);
            }
        }

        [Fact]
        public void TagSemIdFaltaUri()
        {
            using (var dados = new Dados())
            {
                // Removing the Id attribute leaves nothing to build the reference URI from.
                var doc = Dados.Ler("nfe.xml", x => x.Replace(" Id=\"NFe43261212345678000195550010000001231000001238\"", ""));
                var ex = Assert.Throws<Exception>(() => Module1.AssinarDocumento(dados.Conexao, doc, Certificado()));
                Assert.Equal("falta uri", ex.Message);
            }
        }
    }
}

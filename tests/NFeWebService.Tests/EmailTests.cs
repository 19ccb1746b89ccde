/*
 * Fills an e-mail model with values from an NFS-e file through CInterpretaEmail and reads the
 * message produced back with CDO. The first test checks the headers, the values in the body, and
 * that the source XML is deleted so only the message is left in the folder. The second shows that,
 * with no namespace given, a file without the namespace still yields the recipient.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace NFeWebService.Tests
{
    public class EmailTests
    {
        [Fact]
        public void ModeloRecebeOsValoresDaNFSeEAXmlEApagada()
        {
            using (var dados = new Dados())
            {
                string nfse = Path.Combine(dados.Pasta, "nfse.xml");
                File.Copy(Dados.Arquivo("nfse.xml"), nfse);

                string eml = new CInterpretaEmail("http://www.abrasf.org.br/nfse.xsd", dados.Pasta).InterpretaEmail(nfse, Dados.Arquivo("modelo.eml"));

                Assert.Equal(dados.Pasta, Path.GetDirectoryName(eml));
                Assert.False(File.Exists(nfse));
                Assert.Single(Directory.GetFiles(dados.Pasta));
                // The drop-directory reader takes every message file in the folder, and Single
                // requires exactly one.
                CDO.IMessage msg = new CDO.DropDirectoryClass().GetMessages(dados.Pasta).Cast<CDO.IMessage>().Single();
                Assert.Equal("nfse@empresa-teste.com.br", msg.From);
                Assert.Equal("financeiro@cliente-teste.com.br", msg.To);
                Assert.Equal("NFS-e nº 2026000000042", msg.Subject);
                Assert.Contains("Prezado cliente CLIENTE TESTE SA,", msg.HTMLBody);
                Assert.Contains("código de verificação AB12-CD34), no valor de R$ 1500.00", msg.HTMLBody);
                Assert.DoesNotContain("{xpath}", msg.HTMLBody);
            }
        }

        [Fact]
        public void SemNamespaceOPrefixoNfseSaiDasExpressoes()
        {
            using (var dados = new Dados())
            {
                string nfse = Path.Combine(dados.Pasta, "nfse.xml");
                // Removes the namespace declaration from the sample's root before the file is
                // written.
                File.WriteAllText(nfse, File.ReadAllText(Dados.Arquivo("nfse.xml")).Replace(" xmlns=\"http://www.abrasf.org.br/nfse.xsd\"", ""));

                string eml = new CInterpretaEmail(null, dados.Pasta).InterpretaEmail(nfse, Dados.Arquivo("modelo.eml"));

                Assert.Contains("To: financeiro@cliente-teste.com.br", File.ReadAllText(eml));
            }
        }
    }
}

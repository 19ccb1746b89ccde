/*
 * Builds processed NF-e documents from a sample request log through WKRVINFeDocument. For
 * authorization, event, cancellation, voiding and status query, it checks the root name, the
 * version and the fields copied from the send and the return. Other tests edit the log text before
 * loading it to show which return statuses still give nfeProc, how events with several sequence
 * numbers are paired, and the messages when a send or return is missing.
 */
using System;
using System.Xml;
using Xunit;

namespace NFeWebService.Tests
{
    public class DocumentoTests
    {
        private const string Chave = "43261212345678000195550010000001231000001238";

        /// <summary>
        /// Each call parses the sample again with mudar applied to its text, so no two tests share
        /// a document.
        /// </summary>
        private static WKRVINFeDocument Log(Func<string, string> mudar = null) => new WKRVINFeDocument(Dados.Ler("RVINFe_000123.xml", mudar));

        [Fact]
        public void MontaOsDocumentosProcessadosDoLog()
        {
            WKRVINFeDocument rvi = Log();

            XmlElement nfeProc = rvi.Monta_procNFe().DocumentElement;
            Assert.Equal("nfeProc", nfeProc.Name);
            Assert.Equal("4.00", nfeProc.GetAttribute("versao"));
            Assert.Equal(new[] { "NFe", "protNFe" }, new[] { nfeProc.ChildNodes[0].Name, nfeProc.ChildNodes[1].Name });
            Assert.Equal("143260000000001", nfeProc["protNFe"]["infProt"]["nProt"].InnerText);

            XmlElement evento = rvi.Monta_eventoProc(110110).DocumentElement;
            Assert.Equal("procEventoNFe", evento.Name);
            Assert.Equal("Carta de Correcao", evento["evento"]["infEvento"]["detEvento"]["descEvento"].InnerText);
            Assert.Equal("135", evento["retEvento"]["infEvento"]["cStat"].InnerText);

            XmlElement canc = rvi.Monta_procNFeCanc().DocumentElement;
            Assert.Equal("procCancNFe", canc.Name);
            Assert.Equal("2.00", canc.GetAttribute("versao"));
            Assert.Equal("101", canc["retCancNFe"]["infCanc"]["cStat"].InnerText);

            XmlElement inut = rvi.Monta_procInutNFe().DocumentElement;
            Assert.Equal("procInutNFe", inut.Name);
            Assert.Equal("102", inut["retInutNFe"]["infInut"]["cStat"].InnerText);

            XmlElement sit = rvi.Monta_retConsSitNFe("100").DocumentElement;
            Assert.Equal("retConsSitNFe", sit.Name);
            Assert.Equal(Chave, sit["chNFe"].InnerText);
        }

        [Fact]
        public void ProtocoloRejeitadoNaoMontaNfeProcMasDenegadoMonta()
        {
            // Replace changes every cStat of 100 in the log, so no authorization protocol remains.
            var rejeitado = Log(x => x.Replace("<cStat>100</cStat>", "<cStat>204</cStat>"));
            Assert.Equal("Não há protocolo de autorização para esta NF-e", Assert.Throws<Exception>(() => rejeitado.Monta_procNFe()).Message);

            // Only the cStat followed by the closing of retConsReciNFe changes, so the protocol is
            // still there, now with status 301, and nfeProc is still built.
            var denegado = Log(x => x.Replace("<cStat>100</cStat><xMotivo>Autorizado o uso da NF-e</xMotivo></infProt></protNFe></retConsReciNFe>",
                "<cStat>301</cStat><xMotivo>Uso Denegado</xMotivo></infProt></protNFe></retConsReciNFe>"));
            Assert.Equal("301", denegado.Monta_procNFe().DocumentElement["protNFe"]["infProt"]["cStat"].InnerText);
        }

        [Fact]
        public void EventoDeMaiorSequenciaEPareadoComOEnvioDeMesmaSequencia()
        {
            string envio2 = "<evento versao=\"1.00\"><infEvento Id=\"ID2\"><tpEvento>110110</tpEvento><nSeqEvento>2</nSeqEvento><detEvento versao=\"1.00\"><xCorrecao>segunda</xCorrecao></detEvento></infEvento></evento>";
            string retorno2 = "<retEvento versao=\"1.00\"><infEvento><cStat>135</cStat><tpEvento>110110</tpEvento><nSeqEvento>2</nSeqEvento><nProt>143260000000009</nProt></infEvento></retEvento>";
            // Adds a second send and a second return of the same event type, each with nSeqEvento
            // 2, just before the closing tag of its list.
            var rvi = Log(x => x.Replace("</evento></envEvento>", "</evento>" + envio2 + "</envEvento>").Replace("</retEvento></retEnvEvento>", "</retEvento>" + retorno2 + "</retEnvEvento>"));

            // The highest sequence is used, and its return is paired with the send of the same
            // sequence, as the correction text and protocol number show.
            XmlElement evento = rvi.Monta_eventoProc(110110).DocumentElement;
            Assert.Equal("segunda", evento["evento"]["infEvento"]["detEvento"]["xCorrecao"].InnerText);
            Assert.Equal("143260000000009", evento["retEvento"]["infEvento"]["nProt"].InnerText);

            // An event type absent from the log has no send, and the message says so.
            Assert.Equal("Não há envio esperado para o retorno de Evento", Assert.Throws<Exception>(() => rvi.Monta_eventoProc(110111)).Message);
        }

        [Fact]
        public void SemEnvioOuRetornoOsDemaisDocumentosSaoRecusados()
        {
            // Renaming the tags hides the cancellation return and the voiding send, so their
            // lookups fail. The status query is refused here for 101, though the first test built
            // one for 100 from the unchanged sample.
            var rvi = Log(x => x.Replace("retCancNFe", "retCancNFeX").Replace("<inutNFe", "<inutNFeX").Replace("</inutNFe>", "</inutNFeX>"));
            Assert.Equal("Não há envio ou retorno de cancelamento para esta NF-e", Assert.Throws<Exception>(() => rvi.Monta_procNFeCanc()).Message);
            Assert.Equal("Não há envio ou retorno de inutilização para esta NF-e", Assert.Throws<Exception>(() => rvi.Monta_procInutNFe()).Message);
            Assert.Equal("Não há nó retConsSitNFe para esta NF-e", Assert.Throws<Exception>(() => rvi.Monta_retConsSitNFe("101")).Message);
        }
    }
}

/*
 * Checks XML against an XSD schema and reports each error with its line, column and element path.
 * Faca resets the instance, loads the schema into the reader settings with EventoValidador as the
 * handler, and reads the whole input. While reading, it records the element name seen at each
 * depth in m_ListNodes, and the handler uses those names to build the path. Handler errors and any
 * exception thrown while loading or reading both end up in Erros, and either one makes Faca return
 * false.
 */
using System;
using System.EnterpriseServices;
using System.ServiceModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace RENLELIO
{
    /// Classe para validação de um XML contra um arquivo SCHEMA (XSD).
    internal class CValidadorXMLNfe
    {
        /// <summary>
        /// Holds the collected messages; it is null until the first Faca call, which resets it to
        /// empty.
        /// </summary>
        private string m_Erros;
        private bool m_bTeveErro;
        /// <summary>
        /// Index i holds the last element opened at depth i, so the entries below the current depth
        /// are its ancestors; deeper entries may be left over from earlier siblings.
        /// </summary>
        private System.Collections.Generic.List<string> m_ListNodes;

        public CValidadorXMLNfe()
        {
            m_bTeveErro = false;
        }

        /// Texto dos erros da última validação (vazio quando passou).
        public string Erros
        {
            get { return m_Erros; }
        }

        public bool Faca(XmlElement xmlElement, string sArquivoXSD, string sNamespace)
        {
            // Line and column numbers in the messages refer to the element's OuterXml text, not to
            // its place in the enclosing document.
            return Faca(new StringReader(xmlElement.OuterXml), sArquivoXSD, sNamespace);
        }

        /// Função de validação de um XML, utilizando o arquivo SCHEMA (XSD) e o namespace informados.
        public bool Faca(TextReader xmlText, string sArquivoXSD, string sNamespace)
        {
            XmlReader reader = null;
            XmlReaderSettings settings = null;
            string errorMsg;
            Exception EstaVazio = null;

            try
            {
                m_bTeveErro = false;
                m_Erros = string.Empty;
                if (m_ListNodes == null)
                {
                    m_ListNodes = new System.Collections.Generic.List<string>();
                }
                else
                {
                    m_ListNodes.Clear();
                }

                settings = new XmlReaderSettings();
                // A schema that cannot be loaded throws here and is reported through the catch
                // block, just like a read failure.
                settings.Schemas.Add(sNamespace, sArquivoXSD);
                settings.ValidationType = ValidationType.Schema;
                settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(this.EventoValidador);
                // Warnings are raised, but EventoValidador records only Error severity, so
                // warnings never make validation fail.
                settings.ValidationFlags |= System.Xml.Schema.XmlSchemaValidationFlags.ReportValidationWarnings;

                reader = XmlReader.Create(xmlText, settings);

                // Reading to the end is what drives validation; the handler fires inside Read,
                // before the loop records the current element.
                while (reader.Read())
                {

                    if (reader.NodeType == XmlNodeType.Element && reader.Depth >= 0)
                    {
                        if (reader.Depth < m_ListNodes.Count)
                        {
                            // Example: after reading NFe, infNFe and ide, the list is [NFe,
                            // infNFe, ide]; a later sibling emit at depth 2 overwrites ide.
                            m_ListNodes[reader.Depth] = reader.Name;
                        }
                        else
                        {
                            m_ListNodes.Add(reader.Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EstaVazio = ex;
                // The inner exception's message is used when there is one. The assignment below
                // replaces any messages the handler collected before the exception.
                errorMsg = (EstaVazio.InnerException != null) ? EstaVazio.InnerException.Message : EstaVazio.Message;
                m_Erros = errorMsg;
                m_bTeveErro = true;
            }
            finally
            {
                if (reader != null) reader.Close();
                if (m_bTeveErro)
                {
                    // The schema path and a blank line are added once, at the front, after all
                    // messages are gathered.
                    m_Erros = m_Erros.Insert(0, "Arquivo SCHEMA: " + sArquivoXSD + "\r\n\r\n");
                }
            }
            return !m_bTeveErro;
        }

        /// Função de evento feito pelo Xml.Schemas para conseguir devolver o caminho dos nós do XML em que está o erro, e
        /// com a função de concatenar a mensagem de erros numa única String, usado como variável para saída.
        private void EventoValidador(object sender, System.Xml.Schema.ValidationEventArgs e)
        {
            if (e.Severity == System.Xml.Schema.XmlSeverityType.Error)
            {
                m_bTeveErro = true;
                string xpath;
                XmlReader xrdAux = sender as XmlReader;
                xpath = null;
                if (xrdAux != null && !string.IsNullOrEmpty(xrdAux.Name))
                {
                    if (xrdAux.NodeType == XmlNodeType.Element || xrdAux.NodeType == XmlNodeType.EndElement)
                    {
                        xpath = "Caminho: ";
                        // Ancestors are added only when the list has at least Depth entries;
                        // otherwise the path is just the current name. Example: an error on cUF at
                        // depth 3 with [NFe, infNFe, ide] gives Caminho: NFe\infNFe\ide\cUF.
                        if (xrdAux.Depth <= m_ListNodes.Count)
                        {
                            for (int i = 0; i < xrdAux.Depth; i++)
                            {
                                xpath += m_ListNodes[i];
                                xpath += "\\";
                            }
                        }
                        xpath += xrdAux.Name;
                        xpath += "\r\n";
                    }
                }
                // Entries are separated by a blank line, because each entry already ends with a
                // line break.
                if (!string.IsNullOrEmpty(m_Erros)) m_Erros += "\r\n";
                m_Erros += string.Format("ERROR Linha: {0}, Coluna: {1}, Descrição: {2}\r\n{3}", e.Exception.LineNumber, e.Exception.LinePosition, e.Message, xpath);
            }
        }
    }
}

/*
 * Defines the SOAP header used by the NfeCancelamento2 client. That client's nfeCabecMsgValue
 * property carries an instance of this class in both directions on each nfeCancelamentoNF2 call.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace NFeWebService.NFe2.NfeCancelamento
{
    /// <summary>
    /// The XML type and root are placed in the NfeCancelamento2 wsdl namespace. Because IsNullable
    /// is false, a null root is not written with an xsi:nil marker.
    /// </summary>
    [global::System.Serializable]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2")]
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.portalfiscal.inf.br/nfe/wsdl/NfeCancelamento2", IsNullable=false)]
    public class nfeCabecMsg : SoapHeader
    {

        /// <summary>
        /// cUF and versaoDados are plain strings with no validation, serialized as child elements
        /// of the header.
        /// </summary>
        private string cUFField;

        private string versaoDadosField;

        private System.Xml.XmlAttribute[] anyAttrField;

        public string cUF
        {
            get
            {
                return this.cUFField;
            }
            set
            {
                this.cUFField = value;
            }
        }

        public string versaoDados
        {
            get
            {
                return this.versaoDadosField;
            }
            set
            {
                this.versaoDadosField = value;
            }
        }

        /// <summary>
        /// On deserialization this collects any header attributes that map to no other member, and
        /// on serialization it writes them back out.
        /// </summary>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr
        {
            get
            {
                return this.anyAttrField;
            }
            set
            {
                this.anyAttrField = value;
            }
        }
    }
}

#pragma warning disable 1591

namespace NFSeWebService.PR {
    
    /// <remarks/>
    [System.Serializable()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    public enum ItemsChoiceType2 {
        
        /// <remarks/>
        KeyName = 1,

        /// <remarks/>
        X509Data = 7,

        /// <remarks/>
        SPKIData = 6,

        /// <remarks/>
        RetrievalMethod = 5,

        /// <remarks/>
        PGPData = 4,

        /// <remarks/>
        MgmtData = 3,

        /// <remarks/>
        KeyValue = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("##any:")]
        Item = 0,
    }
}

#pragma warning restore 1591

// Stand-in server (stubs/): the WSDL documents that the library's dynamic mode compiles at run time
// (CChamaWebService.m_ArquivoWSDL): one SOAP 1.2 document/literal operation per service, service
// <name> = the class the library instantiates, nfeDadosMsg/cteDadosMsg in, {operation}Result out,
// header nfeCabecMsg/cteCabecMsg (cUF, versaoDados) except for NFeDistribuicaoDFe.
using System.Collections.Generic;
using System.IO;

namespace ServidorWebService
{
    public static class Wsdl
    {
        static readonly Dictionary<string, string> Operacoes = new Dictionary<string, string>
        {
            ["NfeStatusServico2"] = "nfeStatusServicoNF2", ["NfeStatusServico"] = "NfeStatusServicoNF", ["NfeStatusServico3"] = "nfeStatusServicoNF",
            ["NfeAutorizacao"] = "nfeAutorizacaoLote", ["NfeAutorizacao3"] = "nfeAutorizacaoLote",
            ["NfeRetAutorizacao"] = "nfeRetAutorizacaoLote", ["NfeRetAutorizacao3"] = "nfeRetAutorizacao",
            ["NfeInutilizacao2"] = "nfeInutilizacaoNF2", ["NfeInutilizacao"] = "nfeInutilizacaoNF", ["NfeInutilizacao3"] = "nfeInutilizacaoNF",
            ["NfeConsulta2"] = "nfeConsultaNF2", ["NfeConsulta"] = "nfeConsultaNF", ["NfeConsulta3"] = "nfeConsultaNF",
            ["CadConsultaCadastro2"] = "consultaCadastro2", ["NFeDistribuicaoDFe"] = "nfeDistDFeInteresse",
            ["RecepcaoEvento"] = "nfeRecepcaoEvento", ["NfeConsultaDest"] = "nfeConsultaNFDest", ["NfeDownloadNF"] = "nfeDownloadNF",
            ["NfeCancelamento2"] = "nfeCancelamentoNF2", ["CteStatusServico"] = "cteStatusServicoCT", ["CteConsulta"] = "cteConsultaCT",
            ["CteRecepcaoEvento"] = "cteRecepcaoEvento",
        };

        public static string Operacao(string servico) => Operacoes.TryGetValue(servico ?? "", out var operacao) ? operacao : null;

        /// <summary>The WSDL of the service, or null for an unknown service.</summary>
        public static string Gerar(string servico, string endereco)
        {
            string op = Operacao(servico);
            if (op == null)
                return null;
            string pre = servico.StartsWith("Cte") ? "cte" : "nfe", ns = "http://www.portalfiscal.inf.br/" + pre + "/wsdl/" + servico;
            bool comCabecalho = servico != "NFeDistribuicaoDFe";
            string qualquer = "<s:complexType mixed=\"true\"><s:sequence><s:any/></s:sequence></s:complexType>";
            return $@"<?xml version=""1.0"" encoding=""utf-8""?>
<wsdl:definitions xmlns:wsdl=""http://schemas.xmlsoap.org/wsdl/"" xmlns:s=""http://www.w3.org/2001/XMLSchema"" xmlns:soap12=""http://schemas.xmlsoap.org/wsdl/soap12/"" xmlns:tns=""{ns}"" targetNamespace=""{ns}"">
 <wsdl:types><s:schema elementFormDefault=""qualified"" targetNamespace=""{ns}"">
  <s:element name=""{pre}DadosMsg"">{qualquer}</s:element>
  <s:element name=""{op}Result"">{qualquer}</s:element>
  <s:element name=""{pre}CabecMsg"" type=""tns:{pre}CabecMsg""/>
  <s:complexType name=""{pre}CabecMsg""><s:sequence><s:element minOccurs=""0"" name=""cUF"" type=""s:string""/><s:element minOccurs=""0"" name=""versaoDados"" type=""s:string""/></s:sequence><s:anyAttribute/></s:complexType>
 </s:schema></wsdl:types>
 <wsdl:message name=""{op}Soap12In""><wsdl:part name=""{pre}DadosMsg"" element=""tns:{pre}DadosMsg""/></wsdl:message>
 <wsdl:message name=""{op}Soap12Out""><wsdl:part name=""{op}Result"" element=""tns:{op}Result""/></wsdl:message>
 <wsdl:message name=""{op}{pre}CabecMsg""><wsdl:part name=""{pre}CabecMsg"" element=""tns:{pre}CabecMsg""/></wsdl:message>
 <wsdl:portType name=""{servico}Soap12""><wsdl:operation name=""{op}""><wsdl:input message=""tns:{op}Soap12In""/><wsdl:output message=""tns:{op}Soap12Out""/></wsdl:operation></wsdl:portType>
 <wsdl:binding name=""{servico}Soap12"" type=""tns:{servico}Soap12"">
  <soap12:binding transport=""http://schemas.xmlsoap.org/soap/http""/>
  <wsdl:operation name=""{op}""><soap12:operation soapAction=""{ns}/{op}"" style=""document""/>
   <wsdl:input><soap12:body use=""literal""/>{(comCabecalho ? $@"<soap12:header message=""tns:{op}{pre}CabecMsg"" part=""{pre}CabecMsg"" use=""literal""/>" : "")}</wsdl:input>
   <wsdl:output><soap12:body use=""literal""/></wsdl:output>
  </wsdl:operation>
 </wsdl:binding>
 <wsdl:service name=""{servico}""><wsdl:port name=""{servico}Soap12"" binding=""tns:{servico}Soap12""><soap12:address location=""{endereco}""/></wsdl:port></wsdl:service>
</wsdl:definitions>
";
        }

        /// <summary>Writes {Service}.wsdl of every known service into the folder.</summary>
        public static void Gravar(string diretorio, string enderecoBase)
        {
            Directory.CreateDirectory(diretorio);
            foreach (var servico in Operacoes.Keys)
                File.WriteAllText(Path.Combine(diretorio, servico + ".wsdl"), Gerar(servico, enderecoBase + servico));
        }
    }
}

/*
 * Builds the read-only view models for the employee's own data pages: personal data, documents,
 * address and dependents. Each method starts from the Funcionario in the "funcionario" session
 * entry and resolves municipality and state ids through the injected MunicipioBiz. Where a date is
 * checked against DateTime.MinValue, that value counts as unset and shows as empty text. Missing
 * document objects are replaced by fresh instances, so their fields read as whatever a new object
 * holds. Only dependents are cached, per employee object, in a static table shared by all
 * instances of the service.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using RadarWebNetMVC.Extensions;
using ELDETEC;
using ELDETEC.Objetos;
using ELDETEC.Radar;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Objetos;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Servicos
{
    public class MeusDadosService
    {
        /// <summary>
        /// Turns municipality and state ids into names. Every Buscar method except BuscarEndereco
        /// may call it.
        /// </summary>
        private readonly MunicipioBiz municipioBiz;
        // Keyed by the session's employee object: thread-safe, and an entry goes with its session (a new login reads the dependents again).
        static readonly ConditionalWeakTable<Funcionario, IEnumerable<DependenteModel>> CacheDependentesFuncionario = new ConditionalWeakTable<Funcionario, IEnumerable<DependenteModel>>();

        public MeusDadosService(MunicipioBiz municipioBiz)
        {
            this.municipioBiz = municipioBiz;
        }

        /// <summary>
        /// Maps the enum fields to text through GetDescricao and resolves the birthplace id to a
        /// municipality name.
        /// </summary>
        public DadosPessoaisModel BuscarDadosPessoais()
        {
            var funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            return new DadosPessoaisModel
                {
                    Nome = funcionario.Nome,
                    EstadoCivil = funcionario.EstadoCivil.GetDescricao(),
                    GrauInstrucao = funcionario.GrauInstrucao.GetDescricao(),
                    Nacionalidade = funcionario.TipoNacionalidade.GetDescricao(),
                    Nascimento = funcionario.DataNascimento.ToString("dd/MM/yyyy"),
                    Naturalidade = municipioBiz.Le(funcionario.IdLocalNascimento).Nome,
                    Sexo = funcionario.Sexo.GetDescricao()
                };
        }

        public DocumentosModel BuscarDocumentos()
        {
            var funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            // These fallbacks let the model below read Numero, UF and dates without separate null
            // checks on each document.
            var ctps = funcionario.CTPS ?? new CarteiraTrabalho();
            var tituloEleitoral = funcionario.TituloEleitoral ?? new TituloEleitoral();
            var rg = funcionario.RG ?? new RG();
            var cnh = funcionario.CNH ?? new CarteiraMotorista();
            var certidao = funcionario.CertidaoCivil ?? new CertidaoCivil();
            // The certificate's municipality id is looked up even when the certificate itself was
            // missing. A null lookup result falls back to an empty Municipio, so Nome and UF are
            // read from a blank object.
            var municipioCertidao = this.municipioBiz.Le(certidao.IdMunicipio) ?? new Municipio();

            var ric = funcionario.RIC ?? new RIC();
            var passaporte = funcionario.Passaporte ?? new Passaporte();
            // The RIC lookup goes through Handler.ExceptionSafe, unlike the certificate lookup
            // above. In both cases a null result becomes an empty Municipio.
            var municipioRic =
                Handler.ExceptionSafe(
                    () => this.municipioBiz.Le(ric.IdMunicipio)) ?? new Municipio();

            // The passport UF is resolved to a state so that its Pais can be shown as the country
            // of issue.
            var estado = this.municipioBiz.LeEstado(passaporte.UF) ?? new Estado();

            // Each date here uses the same test: DateTime.MinValue becomes an empty string, and
            // any later value is printed as day/month/year. The electoral zone and section are
            // numbers converted with the invariant culture.
            return new DocumentosModel
                {
                    Ctps = ctps.Numero,
                    SerieCtps = ctps.Serie,
                    UfCtps = ctps.UF,
                    EmissaoCtps = ctps.DataEmissao > DateTime.MinValue ? ctps.DataEmissao.ToString("dd/MM/yyyy") : string.Empty,
                    PisPasep = funcionario.PisPasep,
                    TituloEleitoral = tituloEleitoral.Numero,
                    ZonaTituloEleitoral = tituloEleitoral.Zona.ToString(CultureInfo.InvariantCulture),
                    SecaoTituloEleitoral = tituloEleitoral.Secao.ToString(CultureInfo.InvariantCulture),
                    Cpf = funcionario.CPF,
                    Rg = rg.Numero,
                    OrgaoRg = rg.OrgaoEmissor,
                    UfRg = rg.UF,
                    EmissaoRg = rg.DataEmissao > DateTime.MinValue ? rg.DataEmissao.ToString("dd/MM/yyyy") : string.Empty,
                    Cnh = cnh.Numero,
                    CategoriaCnh = cnh.Categoria,
                    VencimentoCnh = cnh.Vencimento > DateTime.MinValue ? cnh.Vencimento.ToString("dd/MM/yyyy") : string.Empty,

                    TipoCertidaoCivil = certidao.Tipo.GetDescricao(),
                    CartorioCertidaoCivil = certidao.Cartorio,
                    LivroCertidaoCivil = certidao.Livro,
                    FolhaCertidaoCivil = certidao.Folha,
                    MatriculaCertidaoCivil = certidao.Matricula,
                    DataEmissaoCertidaoCivil = certidao.DataEmissao > DateTime.MinValue ? certidao.DataEmissao.ToString("dd/MM/yyyy") : "",
                    MunicipioCertidaoCivil = municipioCertidao.Nome,
                    UFCertidaoCivil = municipioCertidao.UF,

                    NumeroRIC = ric.Numero,
                    OrgaoEmissorRIC = ric.OrgaoEmissor,
                    DataExpedicaoRIC = ric.DataExpedicao > DateTime.MinValue ? ric.DataExpedicao.ToString("dd/MM/yyyy") : "",
                    MunicipioRIC = municipioRic.Nome,
                    UFRIC = municipioRic.UF,

                    NumeroPassaporte = passaporte.Numero,
                    EmissorPassaporte = passaporte.Emissor,
                    DataEmissaoPassaporte = passaporte.DataEmissao > DateTime.MinValue ? passaporte.DataEmissao.ToString("dd/MM/yyyy") : "",
                    UFPassaporte = passaporte.UF,
                    PaisEmissaoPassaporte = estado.Pais,

                    CarteiraEstrangeira = funcionario.CarteiraEstrangeira,
                    DataChegada =
                        funcionario.DataChegadaPais > DateTime.MinValue ? funcionario.DataChegadaPais.ToString("dd/MM/yyyy") : string.Empty,
                    ValidadeCarteiraEstrangeira =
                        funcionario.DataValidadeCarteiraEstrangeira > DateTime.MinValue
                            ? funcionario.DataValidadeCarteiraEstrangeira.ToString("dd/MM/yyyy")
                            : string.Empty,
                    NumeroProcessoMTEEstrangeiros = funcionario.EstrangeirosNumeroProcessoMTE,
                    NumeroPortariaNaturalizacao = funcionario.PortNaturNumero,
                    DataNaturalizacao =
                        funcionario.PortNaturDataNaturalizacao > DateTime.MinValue
                            ? funcionario.PortNaturDataNaturalizacao.ToString("dd/MM/yyyy")
                            : ""
                };
        }

        /// <summary>
        /// The address falls back to an empty Endereco when the employee has none.
        /// </summary>
        public EnderecoModel BuscarEndereco()
        {
            var funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            var endereco = funcionario.Endereco ?? new Endereco();

            // Numero and CEP are always printed, so a zero CEP shows "0", while a zero
            // CaixaPostalCEP shows an empty string. A phone is formatted as "(DDD) number" only
            // when it has a number, e.g. DDD 11 and "12345678" give "(11) 12345678".
            return new EnderecoModel
                {
                    EnderecoResidencial = endereco.TipoEndereco.GetDescricao(),
                    Endereco = endereco.Logradouro,
                    Numero = endereco.Numero.ToString(CultureInfo.InvariantCulture),
                    Complemento = endereco.Complemento,
                    Bairro = endereco.Bairro,
                    Cep = endereco.CEP.ToString(CultureInfo.InvariantCulture),
                    AlteracaoEndereco =
                        funcionario.DataAlteracaoEndereco > DateTime.MinValue ? funcionario.DataAlteracaoEndereco.ToString("dd/MM/yyyy") : string.Empty,
                    Telefone = !string.IsNullOrEmpty(funcionario.Telefone.Numero) ? string.Format("({0}) {1}", funcionario.Telefone.DDD, funcionario.Telefone.Numero) : string.Empty,
                    Celular = !string.IsNullOrEmpty(funcionario.Celular.Numero) ? string.Format("({0}) {1}", funcionario.Celular.DDD, funcionario.Celular.Numero) : string.Empty,
                    Email = funcionario.Email,
                    NumeroCaixaPostal = endereco.CaixaPostalNumero,
                    CEPCaixaPostal = endereco.CaixaPostalCEP > 0 ? endereco.CaixaPostalCEP.ToString(CultureInfo.InvariantCulture) : ""
                };
        }

        /// <summary>
        /// When this session's employee object already has a cached list, that list is returned.
        /// Later calls get the same list instance and skip the municipality lookups.
        /// </summary>
        public IEnumerable<DependenteModel> BuscarDependentes()
        {
            var funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            IEnumerable<DependenteModel> emCache;
            if (CacheDependentesFuncionario.TryGetValue(funcionario, out emCache))
                return emCache;

            // The dependents come from the employee's Folha module data. When that data is absent
            // or of another type, the array is empty and an empty list is cached.
            var funcionarioFolhaInformacaoAdicional = funcionario.GetInformacaoAdicional(Modulo.Folha) as FuncionarioFolhaInformacaoAdicional;
            Dependente[] dependentes = funcionarioFolhaInformacaoAdicional != null ? funcionarioFolhaInformacaoAdicional.GetDependentes() : new Dependente[] {};

            // ToList materializes the projection once. Each dependent's municipality is then read
            // a single time, and the cache holds a finished list rather than a query that would
            // rerun on every enumeration.
            var dependenteModels = dependentes.Select(dependente => new DependenteModel
                {
                    Nome = dependente.Nome,
                    DataNascimento = dependente.DataNascimento.ToString("dd/MM/yyyy"),
                    Parentesco = dependente.Parentesco.GetDescricao(),
                    Sexo = dependente.Sexo.GetDescricao(),
                    Naturalidade = municipioBiz.Le(dependente.IdMunicipio).Nome,
                    EstadoCivil = dependente.EstadoCivil.GetDescricao(),
                    Instrucao = dependente.TipoGrauInstrucao.GetDescricao(),
                    Cartorio = dependente.NomeCartorio,
                    Certidao = dependente.CertidaoNascimento,
                    Livro = dependente.NumeroLivro,
                    Entrega = dependente.DataEntregaCertidao > DateTime.MinValue ? dependente.DataEntregaCertidao.ToString("dd/MM/yyyy") : string.Empty,
                    Matricula = dependente.MatriculaNascimento
                }).ToList();
            CacheDependentesFuncionario.Add(funcionario, dependenteModels);
            return dependenteModels;
        }
    }
}

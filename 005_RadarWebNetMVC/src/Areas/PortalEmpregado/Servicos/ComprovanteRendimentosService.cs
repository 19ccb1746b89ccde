/*
 * Builds an employee's annual income statement model and emails that statement. The employee
 * always comes from the "funcionario" session entry, so both entry points need a live web request.
 * BuscarComprovante builds a year filter, loads the statement values through a calculation
 * context, and then adds the branch's company name, the paying entity's tax id and extra entries
 * for alimony and health plans. The signing responsible person is taken from a principal or an
 * ordinary responsible flagged for this document type. EncaminhaEmail instead hands a fuller
 * filter and a layout generator to the document's email routine.
 */
using RadarWebNetMVC.Areas.PortalEmpregado.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using ELDETEC.Radar;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Folha.Biz.Helpers;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Folha.Relatorio.Leiaute;
using ELDETEC.Radar.Interop;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Relatorio.Leiaute;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Servicos
{
    /// <summary>
    /// The injected company is used both as the calculation context's company and as the layout
    /// generator's company.
    /// </summary>
    public class ComprovanteRendimentosService
    {
        private readonly ResponsavelBiz responsavelBiz;
        private readonly AbreEmpresaResult empresa;
        private readonly FilialFolhaBiz filialBiz;
        private readonly EmpresaHierarquiaHelper empresaHierarquiaHelper;

        public ComprovanteRendimentosService(ResponsavelBiz responsavelBiz, AbreEmpresaResult empresa, FilialFolhaBiz filialBiz, EmpresaHierarquiaHelper empresaHierarquiaHelper)
        {
            this.responsavelBiz = responsavelBiz;
            this.empresa = empresa;
            this.filialBiz = filialBiz;
            this.empresaHierarquiaHelper = empresaHierarquiaHelper;
        }

        /// <summary>
        /// Only the calendar year of the argument is used; month and day are ignored.
        /// </summary>
        public ComprovanteRendimentosModel BuscarComprovante(DateTime ano)
        {
            var funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];

            var filtro = CriaFiltroParaOAnoEspecificado(ano, funcionario);
            var responsavel = BuscaResponsavel();
            var contexto = new ContextoComprovanteRendimentos(empresa, filtro.AnoCalendario);

            var comprovante = BuscaComprovante(filtro, funcionario, contexto);

            // No statement values for that employee and year means no model, so callers must
            // handle null.
            if (comprovante == null) return null;

            var filialFolha = BuscaInformacoesFilial(funcionario);

            // This is a lazy iterator that runs only when the model's list is enumerated, and it
            // still reads the context and statement captured here.
            var informacoesComplementares = ObterInformacoesComplementares(contexto, comprovante);
            var cpfcnpjPagadora = BuscaCPFCnpjPagadora(comprovante, filialFolha);

            // The nature code depends on whether the beneficiary is an employee. Fields this
            // service does not calculate are set to zero or "0", and the responsible person's date
            // is always today.
            return new ComprovanteRendimentosModel()
            {
                NomeEmpresa = filialFolha.RazaoSocial,
                CnpjCpfPagadora = cpfcnpjPagadora,
                AnoBase = filtro.AnoCalendario,
                CpfBeneficiario = funcionario.CPF,
                NomeBeneficiario = funcionario.Nome,
                NaturezaRendimento = comprovante.Beneficiario is Funcionario ? "0561 - Trabalho assalariado..." : "0588 - Trabalho sem vínculo empregatício...",
                TotalRendimentos = comprovante.TotalRendimentos,
                ContribuicaoPrevidencialOficial = comprovante.ValorINSSMensais,
                ContribuicaoPrevidenciaPrivadaFAPI = comprovante.ValorPrevPrivada,
                PensaoAlimenticia = comprovante.ValorPensaoAlimenticia,
                ImpostoRendaRetido = comprovante.ValorIRRF,
                ParcelaIsentaProventosAposentadoria = 0,
                DiariasEAjudaDeCusto = comprovante.ValorDiariasAjuda,
                PensaoProventosAposentadoriaReformaAcidente = 0,
                LucroDividendoApurado1996 = 0,
                ValoresPagosTitularSocioOuPequenoPorte = 0,
                IndenizacoesRescisaoContratoTrabalho = comprovante.ValorAvisoPrevio,
                OutrosRendimentosIsentos = comprovante.ValorIsentosOutros,
                DecimoTerceiroSalario = comprovante.Valor13,
                ImpostoSobreRendaRetido13Salario = comprovante.ValorIRRF13,
                OutrosRendimentosSujeitosATributacao = comprovante.ValorOutrosRendimentos,
                NumeroProcessoLei7713 = "0",
                NaturezaRendimentoLei7713 = "0",
                QuantidadeMeses = "0",
                TotalRendimentosTributaveisAcumulados = 0,
                ExclusaoDespesasAcaoJudicial = 0,
                DeducaoContribuicaoPrevidenciaria = 0,
                DeducaoPensaoAlimenticia = 0,
                ImpostoRendaRetidoAcumulado = 0,
                RendimentosIsentosPensaoAcumulado = 0,
                InformacoesComplementares = informacoesComplementares,
                NomeResponsavel = responsavel.Nome,
                DataResponsavel = DateTime.Today
            };
        }

        /// <summary>
        /// Para may hold several addresses separated by ';'. The return value is whatever the
        /// document's email routine reports.
        /// </summary>
        public bool EncaminhaEmail(UInt32 ano, string de, string para, string assunto, string mensagem)
        {
            var funcionario = (Funcionario)HttpContext.Current.Session["funcionario"];
            var responsaveis = responsavelBiz.Busca();
            // This repeats the responsible-person lookup in BuscaResponsavel.
            var responsavel = responsaveis.SingleOrDefault(x => x.PrincipalResponsavelInformacao.HasFlag(TipoDocumento.ComprovanteRendimentos)) ??
                             responsaveis.First(x => x.ResponsavelInformacao.HasFlag(TipoDocumento.ComprovanteRendimentos));
            // The filter has one selected id (the session employee) and names the responsible
            // person explicitly, unlike the filter used by BuscarComprovante.
            var filtro = new FiltroDIRF()
            {
                AnoCalendario = (UInt16)ano,
                ApenasFuncionariosDIRF = false,
                GerarValoresContribuintes = false,
                IdResponsavel = responsavel.Id,
                IdsSelecionados = new UInt32[] { funcionario.Id },
                MultiEmpresa = false,
                OrdenarPorCPF = false,
                TipoOrdenacaoFuncionario = ELDETEC.Radar.Objetos.TipoOrdenacaoFuncionario.Codigo
            };
            // The generator is set to the "desktop" identifier and switched to the same company
            // before it is passed on.
            IGeradorLeiaute geradorLeiaute = new GeradorLeiautes(this.empresa, Modulo.VisaoGerente, "RCR", "Leiaute de Impressão Comprovantes de Rendimentos");
            geradorLeiaute.SetDesktop("desktop");
            geradorLeiaute.TrocaEmpresa(empresa);

            return DocumentoComprovanteRendimento.EncaminharEmail(empresa, geradorLeiaute, filtro, de, assunto, mensagem, para.Split(new char[] { ';' }));
        }

        private static FiltroDIRF CriaFiltroParaOAnoEspecificado(DateTime ano, Funcionario funcionario)
        {
            // The year is taken as its invariant digit string and parsed back to UInt16; every
            // other filter field keeps its default.
            return new FiltroDIRF
            {
                AnoCalendario = UInt16.Parse(ano.Year.ToString(CultureInfo.InvariantCulture)),
                IdsSelecionados = new UInt32[] { funcionario.Id }
            };
        }

        private Responsavel BuscaResponsavel()
        {
            var responsaveis = responsavelBiz.Busca();

            // SingleOrDefault throws if more than one principal has the ComprovanteRendimentos
            // flag, and First throws if neither lookup finds anyone. HasFlag needs every bit of
            // that flag to be set.
            return responsaveis.SingleOrDefault(x => x.PrincipalResponsavelInformacao.HasFlag(TipoDocumento.ComprovanteRendimentos)) ??
                   responsaveis.First(x => x.ResponsavelInformacao.HasFlag(TipoDocumento.ComprovanteRendimentos));
        }

        private ComprovanteRendimentos BuscaComprovante(FiltroDIRF filtro, Funcionario funcionario, ContextoComprovanteRendimentos contexto)
        {
            // Loading fills the context's ValoresComprovante for the single employee given, and
            // the first entry is then taken as that employee's statement.
            contexto.CarregaComprovanteFuncionario(new Funcionario[] { funcionario }, filtro);

            return contexto.ValoresComprovante.FirstOrDefault();
        }

        private FilialFolha BuscaInformacoesFilial(Funcionario funcionario)
        {
            return filialBiz.Le(funcionario.IdFilial);
        }

        private IEnumerable<InformacaoComplementar> ObterInformacoesComplementares(ContextoComprovanteRendimentos contexto, ComprovanteRendimentos comprovante)
        {
            // Alimony entries come first, each keyed by its description and paired with its
            // amount.
            foreach (var pensaoAlimenticia in comprovante.PensaoAlimenticia)
            {
                yield return new InformacaoComplementar
                {
                    Descricao = pensaoAlimenticia.Key,
                    Valor = pensaoAlimenticia.Value
                };
            }

            // Only health-plan entries whose per-beneficiary table contains this beneficiary's key
            // are kept.
            foreach (var valorPSE in contexto.ValoresPSE.Where(x => x.Value.ContainsKey(contexto.BeneficiarioKey(comprovante.Beneficiario))))
            {
                PlanoSaude planoSaude = contexto.TerceiroBiz.Le(contexto.GetPlanoSaude(valorPSE.Key)) as PlanoSaude;

                // A third party that is not a PlanoSaude is skipped, so the number of entries
                // produced can be smaller than the number of matches.
                if (planoSaude != null)
                    yield return new InformacaoComplementar
                    {
                        Descricao = string.Format("{0} (CNPJ: {1})", planoSaude.Nome, planoSaude.NumeroInscricao),
                        Valor = valorPSE.Value[contexto.BeneficiarioKey(comprovante.Beneficiario)]
                    };
            }
        }

        private string BuscaCPFCnpjPagadora(ComprovanteRendimentos comprovante, FilialFolha filial)
        {
            // Centralized companies report the sub-company's centralizing DIRF entity, which is
            // found through the statement's IdFilial rather than the branch read from the
            // employee.
            if (filial.TipoCentralizacaoDIRF == TipoCentralizacao.Centralizadora || filial.TipoCentralizacaoDIRF == TipoCentralizacao.Centralizada)
            {
                var subEmpresa = empresaHierarquiaHelper.GetSubEmpresaPorIdFilial(comprovante.IdFilial);

                if (subEmpresa.DIRFCentralizadora != null)
                    return subEmpresa.DIRFCentralizadora.CPF_CNPJ;
            }
            else if (filial.TipoCentralizacaoDIRF == TipoCentralizacao.Separado)
            {
                return filial.CPF_CNPJ;
            }

            // This is reached when the branch type is none of the three cases, or when a
            // centralized sub-company has no centralizing entity, so the model's payer id may be
            // null.
            return null;
        }


    }
}

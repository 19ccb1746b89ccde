/*
 * Gathers one company year's income-statement records and health-plan amounts for a chosen set of
 * employees. CarregaComprovanteFuncionario reads ComprovanteRendimentos.xml and
 * ValorPlanoSaude.xml and keeps only rows of the context's year whose employee passed the filter.
 * It fills the two collections that ValoresComprovante and ValoresPSE expose. Until that call
 * runs, both are empty. A second call appends the statements again, while health-plan amounts are
 * just overwritten.
 */
using System.Collections.Generic;
using System.Linq;
using ELDETEC.Helpers;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Biz
{
    /// <summary>
    /// Os valores de comprovante de rendimentos de um ano da empresa, carregados por beneficiário.
    /// </summary>
    public class ContextoComprovanteRendimentos
    {
        private readonly AbreEmpresaResult empresa;
        private readonly ushort ano;
        private readonly List<ComprovanteRendimentos> valoresComprovante = new List<ComprovanteRendimentos>();
        /// <summary>
        /// Outer key is IdPlanoSaude and inner key is IdFuncionario; for example, plan 3 paying
        /// employee 10 ends up at valoresPSE[3][10].
        /// </summary>
        private readonly Dictionary<ushort, IDictionary<uint, decimal>> valoresPSE = new Dictionary<ushort, IDictionary<uint, decimal>>();

        public ContextoComprovanteRendimentos(AbreEmpresaResult empresa, ushort ano)
        {
            this.empresa = empresa;
            this.ano = ano;
            TerceiroBiz = new TerceiroBiz(empresa);
        }

        public TerceiroBiz TerceiroBiz { get; private set; }

        public IEnumerable<ComprovanteRendimentos> ValoresComprovante
        {
            get { return valoresComprovante; }
        }

        /// <summary>Plano de saúde → (beneficiário → valor do ano).</summary>
        public IDictionary<ushort, IDictionary<uint, decimal>> ValoresPSE
        {
            get { return valoresPSE; }
        }

        public void CarregaComprovanteFuncionario(Funcionario[] funcionarios, FiltroDIRF filtro)
        {
            // An empty IdsSelecionados keeps every employee. ToDictionary throws ArgumentException
            // if two employees share an Id.
            var ids = funcionarios.Where(f => !filtro.IdsSelecionados.Any() || filtro.IdsSelecionados.Contains(f.Id)).ToDictionary(f => f.Id);
            foreach (var comprovante in ArquivoXmlHelper.LeLista<ComprovanteRendimentos>(empresa.GetArquivo("ComprovanteRendimentos.xml")))
            {
                if (comprovante.AnoCalendario == ano && ids.ContainsKey(comprovante.IdFuncionario))
                {
                    // Beneficiario gets the Funcionario object itself, so readers such as
                    // BeneficiarioKey can cast it back.
                    comprovante.Beneficiario = ids[comprovante.IdFuncionario];
                    valoresComprovante.Add(comprovante);
                }
            }

            foreach (var valor in ArquivoXmlHelper.LeLista<ValorPlanoSaude>(empresa.GetArquivo("ValorPlanoSaude.xml")))
            {
                if (valor.AnoCalendario != ano || !ids.ContainsKey(valor.IdFuncionario))
                    continue;
                if (!valoresPSE.ContainsKey(valor.IdPlanoSaude))
                    valoresPSE[valor.IdPlanoSaude] = new Dictionary<uint, decimal>();
                // Assignment, not addition: a second row for the same plan, employee and year
                // replaces the first amount.
                valoresPSE[valor.IdPlanoSaude][valor.IdFuncionario] = valor.Valor;
            }
        }

        public uint BeneficiarioKey(object beneficiario)
        {
            // Throws InvalidCastException when the beneficiary is not a Funcionario.
            return ((Funcionario)beneficiario).Id;
        }

        public ushort GetPlanoSaude(ushort chave)
        {
            // Health-plan keys are already the plan ids, so the key is returned unchanged.
            return chave;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using ELDETEC;
using ELDETEC.Importacao;
using ELDETEC.Radar.Importacao;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Objetos;

namespace FPPag
{
    /// <summary>
    /// Classe responsável pela importação do cooperativado de trabalho.
    /// </summary>
    public class ImportacaoCooperativaTrabalho : RadarImportacaoReflection
    {
        /// <summary>
        /// Terceiro em que se trata de uma cooperativa de trabalho.
        /// </summary>
        public CooperativaTrabalho Cooperativa
        {
            get;
            set;
        }

        /// <summary>
        /// Instancia uma nova instância da classe ImportacaoCooperativaTrabalho
        /// </summary>
        /// <param name="camposDisponiveis">Campos disponíveis para importação.</param>
        /// <param name="tipoObjeto">Tipo do objeto que será instanciado.</param>
        /// <param name="tipoBiz">Classe que será realizado o salvamento dos objetos.</param>
        public ImportacaoCooperativaTrabalho(CampoDisponivelReflection[] camposDisponiveis, string tipoObjeto, string tipoBiz) : base(camposDisponiveis, tipoObjeto, tipoBiz)
        { }

        /// <summary>
        /// Atribui o valor para o campo.
        /// </summary>
        /// <param name="objeto">Objeto.</param>
        /// <param name="campo">Campo que será atribuido o valor.</param>
        /// <param name="valor">Valor a ser atribuido ao campo.</param>
        protected override void SetValorReflection(object objeto, ELDETEC.Importacao.CampoDisponivelReflection campo, object valor)
        {
            // The base call stores the raw value first, so later steps read the field already on
            // the object, for example pagto.IdTerceiro for field 3.
            base.SetValorReflection(objeto, campo, valor);

            PagtoTerceiro pagto = objeto as PagtoTerceiro;
            // Field 8 is the amount; when field 9 (INSS base) is not among the chosen fields, the
            // base is derived here instead of imported.
            if (campo.Codigo == 8)
            {
                IEnumerable<CampoEscolhido> campos = this.FormatoAtual.GetCamposEscolhidos();
                // Cooperativa is set when field 3 is processed, so the base is only derived when
                // field 3 comes before field 8 in the row (Cooperativa is then this row's third
                // party); otherwise it is left as imported.
                if (!campos.Any(x => x.Codigo == 9) && this.Cooperativa != null && this.Cooperativa.Id == pagto.IdTerceiro)  // Campo de INSS Base
                {
                    // Example: an amount of 1000 with ValorBrutoConsiderar 0.15 gives an INSS base
                    // of 150.
                    pagto.INSSBase.Vlr = (decimal)valor * Cooperativa.ValorBrutoConsiderar;
                }
            }
            if (campo.Codigo == 3) // Campo de IdTerceiro
            {
                // Cooperativa is kept per instance and replaced on every row, so it reflects the
                // most recent third party read.
                this.SetCooperativa(pagto.IdTerceiro);
                if (this.Cooperativa == null)
                {
                    // Rejects the row when the third party is missing or is not a
                    // CooperativaTrabalho, because the "as" cast yields null in both cases.
                    throw new ImportacaoException(string.Format("Terceiro importado não se trata de uma {0}",
                        EnumHelper.GetDescricao(TipoPagtoTerceiro.CooperativaTrabalho)));
                }
            }
            // Uses Cooperativa without a null check, so fields 30 to 32 rely on field 3 having
            // been processed earlier.
            if (campo.Codigo == 30 || campo.Codigo == 31 || campo.Codigo == 32)
            {
                TipoTerceiro tipo = this.Cooperativa.GetTipoTerceiro();
                // For medical cooperatives all three values are zeroed, whatever was imported in
                // fields 30, 31 or 32.
                if (tipo == TipoTerceiro.CooperativaServicoMedico || tipo == TipoTerceiro.CooperativaTrabalhoMedico)
                {
                    PagtoTerceiroCooperativa pagtoCooperativa = objeto as PagtoTerceiroCooperativa;
                    if (pagtoCooperativa != null)
                    {
                        pagtoCooperativa.ValorMateriaisEquipamentos = .0M;
                        pagtoCooperativa.ValorServicos = .0M;
                        pagtoCooperativa.ValorDeducoes = .0M;
                    }
                }
            }
        }

        /// <summary>
        /// Instacia uma nova CooperativaTrabalho com base no código.
        /// </summary>
        /// <param name="idTerceiro">Código do Terceiro</param>
        public void SetCooperativa(ushort idTerceiro)
        {
            // A new TerceiroBiz bound to the current company is created on each call, so the
            // lookup is always made against EmpresaAtual.
            TerceiroBiz terceiroBiz = new TerceiroBiz(ELDETEC.Radar.RadarInstance.EmpresaAtual);
            this.Cooperativa = terceiroBiz.Le(idTerceiro) as CooperativaTrabalho;
        }

    }
}

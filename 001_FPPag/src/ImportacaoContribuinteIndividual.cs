using ELDETEC;
using ELDETEC.Importacao;
using ELDETEC.Radar.Importacao;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Folha.Biz;

namespace FPPag
{
    /// <summary>
    /// Classe responsável pela importação do Contribuinte Individual.
    /// </summary>
    public class ImportacaoContribuinteIndividual : RadarImportacaoReflection
    {
        /// <summary>
        /// Terceiro em que se trata de um contribuinte individual.
        /// </summary>
        public ContribuinteIndividual Contribuinte
        {
            get;
            set;
        }

        /// <summary>
        /// Instancia uma nova instância da classe ImportacaoContribuinteIndividual
        /// </summary>
        /// <param name="camposDisponiveis">Campos disponíveis para importação.</param>
        /// <param name="tipoObjeto">Tipo do objeto que será instanciado.</param>
        /// <param name="tipoBiz">Classe que será realizado o salvamento dos objetos.</param>
        public ImportacaoContribuinteIndividual(CampoDisponivelReflection[] camposDisponiveis, string tipoObjeto, string tipoBiz) : base(camposDisponiveis, tipoObjeto, tipoBiz)
        { }

        /// <summary>
        /// Atribui o valor para o campo.
        /// </summary>
        /// <param name="objeto">Objeto.</param>
        /// <param name="campo">Campo que será atribuido o valor.</param>
        /// <param name="valor">Valor a ser atribuido ao campo.</param>
        protected override void SetValorReflection(object objeto, ELDETEC.Importacao.CampoDisponivelReflection campo, object valor)
        {
            // The base call fills the object first, so pagto.IdTerceiro already holds the imported
            // value when field 3 is checked.
            base.SetValorReflection(objeto, campo, valor);

            PagtoTerceiro pagto = objeto as PagtoTerceiro;

            if (campo.Codigo == 3) // Campo de IdTerceiro
            {
                // Contribuinte is replaced on every row, so it always reflects the third party of
                // the most recent field 3.
                this.SetContribuinte(pagto.IdTerceiro);
                if (this.Contribuinte == null)
                {
                    // Rejects the row both when the id does not exist and when it belongs to
                    // another kind of third party, since the cast returns null in either case.
                    throw new ImportacaoException(string.Format("Terceiro importado não se trata de um {0}",
                        EnumHelper.GetDescricao(TipoPagtoTerceiro.ContribuinteIndividual)));
                }
            }
        }

        /// <summary>
        /// Instacia um novo ContribuinteIndividual com base no código.
        /// </summary>
        /// <param name="idTerceiro">Código do Terceiro</param>
        public void SetContribuinte(ushort idTerceiro)
        {
            TerceiroBiz terceiroBiz = new TerceiroBiz(ELDETEC.Radar.RadarInstance.EmpresaAtual);
            // The "as" cast leaves Contribuinte null when the read third party is not a
            // ContribuinteIndividual.
            this.Contribuinte = terceiroBiz.Le(idTerceiro) as ContribuinteIndividual;
        }

    }
}

using ELDETEC;
using ELDETEC.Importacao;
using ELDETEC.Radar.Importacao;
using ELDETEC.Radar.Folha.Objetos;
using ELDETEC.Radar.Folha.Biz;

namespace FPPag
{
    /// <summary>
    /// Classe responsável pela importação do Produtor Rural.
    /// </summary>
    public class ImportacaoProdutorRural : RadarImportacaoReflection
    {
        /// <summary>
        /// Terceiro em que se trata de uma produtor rural.
        /// </summary>
        public ProdutorRural Produtor
        {
            get;
            set;
        }

        /// <summary>
        /// Instancia uma nova instância da classe ImportacaoProdutorRural
        /// </summary>
        /// <param name="camposDisponiveis">Campos disponíveis para importação.</param>
        /// <param name="tipoObjeto">Tipo do objeto que será instanciado.</param>
        /// <param name="tipoBiz">Classe que será realizado o salvamento dos objetos.</param>
        public ImportacaoProdutorRural(CampoDisponivelReflection[] camposDisponiveis, string tipoObjeto, string tipoBiz) : base(camposDisponiveis, tipoObjeto, tipoBiz)
        { }

        /// <summary>
        /// Atribui o valor para o campo.
        /// </summary>
        /// <param name="objeto">Objeto.</param>
        /// <param name="campo">Campo que será atribuido o valor.</param>
        /// <param name="valor">Valor a ser atribuido ao campo.</param>
        protected override void SetValorReflection(object objeto, ELDETEC.Importacao.CampoDisponivelReflection campo, object valor)
        {
            // The base call must run first so that pagto.IdTerceiro holds the imported id before
            // it is used below.
            base.SetValorReflection(objeto, campo, valor);

            PagtoTerceiro pagto = objeto as PagtoTerceiro;

            if (campo.Codigo == 3) // Campo de IdTerceiro
            {
                // Produtor is replaced on every row, so it holds only the third party of the
                // current field 3.
                this.SetProdutor(pagto.IdTerceiro);
                if (this.Produtor == null)
                {
                    // Rejects the row both when the id is unknown and when the third party is of
                    // another type, since the cast gives null in both cases.
                    throw new ImportacaoException(string.Format("Terceiro importado não se trata de um {0}",
                        EnumHelper.GetDescricao(TipoPagtoTerceiro.ProdutorRural)));
                }
            }
        }

        /// <summary>
        /// Instacia um novo ProdutorRural com base no código.
        /// </summary>
        /// <param name="idTerceiro">Código do Terceiro</param>
        public void SetProdutor(ushort idTerceiro)
        {
            TerceiroBiz terceiroBiz = new TerceiroBiz(ELDETEC.Radar.RadarInstance.EmpresaAtual);
            // The "as" cast leaves Produtor null when the third party read is not a ProdutorRural.
            this.Produtor = terceiroBiz.Le(idTerceiro) as ProdutorRural;
        }

    }
}

using System.Collections.Generic;
using System.Xml.Serialization;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// Um registro do cadastro de terceiros da Folha: um grupo ou um terceiro, posto na árvore pela classificação.
    /// </summary>
    [XmlInclude(typeof(TerceiroGrupo)), XmlInclude(typeof(PrestadorServico)), XmlInclude(typeof(Alimentacao)),
     XmlInclude(typeof(ContribuinteIndividual)), XmlInclude(typeof(PlanoSaude)), XmlInclude(typeof(Seguro)),
     XmlInclude(typeof(Transporte)), XmlInclude(typeof(CooperativaTrabalho)), XmlInclude(typeof(CooperativaTrabalhoMedico)),
     XmlInclude(typeof(CooperativaTrabalhoOdontologica)), XmlInclude(typeof(ProdutorRural)),
     XmlInclude(typeof(InformacoesEstagio)), XmlInclude(typeof(RecursosPatrocinio))]
    public abstract class TerceiroBase
    {
        public ushort Id { get; set; }

        public string Classificacao { get; set; }

        public string Nome { get; set; }

        /// <summary>
        /// Os tipos de inscrição que o registro aceita, sempre com Nenhum.
        /// </summary>
        public virtual IEnumerable<TipoInscricao> GetTiposInscricoes()
        {
            return new[] { TipoInscricao.Nenhum };
        }

        public abstract TipoTerceiro GetTipoTerceiro();

        public TerceiroBase Clone()
        {
            return (TerceiroBase)MemberwiseClone();
        }
    }
}

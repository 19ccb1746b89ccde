using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ELDETEC.Radar.Ponto;

namespace ELDETEC.Radar.Ponto.Objetos
{
    /// <summary>
    /// Configuração de ponto de uma filial: permissões do portal e as convenções coletivas (sindicatos)
    /// que tratam do registro alternativo de ponto pela web.
    /// </summary>
    public class FilialPonto
    {
        public FilialPonto()
        {
            Sindicatos = new List<SindicatoWebFilial>();
        }

        public uint Id { get; set; }

        public PermissoesWeb PermissoesWeb { get; set; }

        public List<SindicatoWebFilial> Sindicatos { get; set; }

        /// <summary>
        /// Id do sindicato → marcação web bloqueada pela convenção.
        /// </summary>
        [XmlIgnore]
        public IDictionary<uint, bool> SindicatosWeb
        {
            get { return Sindicatos.ToDictionary(s => s.IdSindicato, s => s.Bloqueado); }
        }
    }
}

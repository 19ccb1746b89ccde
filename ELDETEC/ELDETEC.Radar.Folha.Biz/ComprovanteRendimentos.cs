using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ELDETEC.Radar.Folha.Objetos;

namespace ELDETEC.Radar.Folha.Biz
{
    /// <summary>
    /// Os valores anuais de um beneficiário para o comprovante de rendimentos, como a DIRF os apurou
    /// (ComprovanteRendimentos.xml).
    /// </summary>
    public class ComprovanteRendimentos
    {
        public ComprovanteRendimentos()
        {
            PensoesAlimenticias = new List<ValorPensaoAlimenticia>();
        }

        public uint IdFuncionario { get; set; }
        public ushort AnoCalendario { get; set; }
        public uint IdFilial { get; set; }
        public decimal TotalRendimentos { get; set; }
        public decimal ValorINSSMensais { get; set; }
        public decimal ValorPrevPrivada { get; set; }
        public decimal ValorPensaoAlimenticia { get; set; }
        public decimal ValorIRRF { get; set; }
        public decimal ValorDiariasAjuda { get; set; }
        public decimal ValorAvisoPrevio { get; set; }
        public decimal ValorIsentosOutros { get; set; }
        public decimal Valor13 { get; set; }
        public decimal ValorIRRF13 { get; set; }
        public decimal ValorOutrosRendimentos { get; set; }
        public List<ValorPensaoAlimenticia> PensoesAlimenticias { get; set; }

        /// <summary>O empregado (Funcionario) a quem o comprovante se refere.</summary>
        [XmlIgnore]
        public object Beneficiario { get; set; }

        /// <summary>Alimentando → valor pago no ano.</summary>
        [XmlIgnore]
        public IDictionary<string, decimal> PensaoAlimenticia
        {
            get { return PensoesAlimenticias.ToDictionary(p => p.Alimentando, p => p.Valor); }
        }
    }
}

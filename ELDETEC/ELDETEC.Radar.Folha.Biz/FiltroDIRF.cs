/*
 * Options for the DIRF annual report and the income statements built from it.
 */
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Biz
{
    public class FiltroDIRF
    {
        public FiltroDIRF()
        {
            // Starts empty because an empty selection means no restriction;
            // ContextoComprovanteRendimentos then keeps every employee.
            IdsSelecionados = new uint[0];
        }

        public ushort AnoCalendario { get; set; }
        public bool ApenasFuncionariosDIRF { get; set; }
        public bool GerarValoresContribuintes { get; set; }
        public bool MultiEmpresa { get; set; }
        public bool OrdenarPorCPF { get; set; }
        public uint IdResponsavel { get; set; }
        public uint[] IdsSelecionados { get; set; }
        public TipoOrdenacaoFuncionario TipoOrdenacaoFuncionario { get; set; }
    }
}

namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// Configuração de folha de uma filial: o que o portal libera aos empregados e desde quando.
    /// </summary>
    public class FilialFolha
    {
        public FilialFolha()
        {
            DataVisualizacaoRecibos = new PeriodoVisualizacao();
        }

        public uint Id { get; set; }
        public string RazaoSocial { get; set; }
        public string CPF_CNPJ { get; set; }
        public bool LiberadoComprovante { get; set; }
        public bool LiberadoRecibo { get; set; }
        public bool LiberadoDadosPessoais { get; set; }
        public bool LiberadoDocumentos { get; set; }
        public bool LiberadoEndereco { get; set; }
        public bool LiberadoDependentes { get; set; }

        /// <summary>Primeiro ano de comprovante de rendimentos visível no portal.</summary>
        public int DataVisualizacaoComprovantes { get; set; }

        public PeriodoVisualizacao DataVisualizacaoRecibos { get; set; }
        public TipoCentralizacao TipoCentralizacaoDIRF { get; set; }
    }
}

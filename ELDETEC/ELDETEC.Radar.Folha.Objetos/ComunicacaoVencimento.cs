namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// Um contato da comunicação de vencimentos da empresa (ComunicacaoVencimento.xml).
    /// </summary>
    public class ComunicacaoVencimento
    {
        /// <summary>
        /// Endereços separados por ponto e vírgula.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Os vencimentos que o contato assina.
        /// </summary>
        public TipoVencimento TipoVencimento { get; set; }

        public TipoOpcaoVencimento TipoOpcaoVencimentos { get; set; }

        /// <summary>
        /// Com quantos dias de antecedência o contato é avisado.
        /// </summary>
        public int DiasAntecedencia { get; set; }
    }
}

namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// As formas de acesso do cadastro de terceiros da empresa: a máscara da classificação e se o código é digitado.
    /// </summary>
    public class FormasAcessoTerceiro
    {
        public FormasAcessoTerceiro()
        {
            MascaraClassificacao = "";
        }

        public string MascaraClassificacao { get; set; }

        public bool UtilizaCodigoProprio { get; set; }
    }
}

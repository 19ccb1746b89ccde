using System.Collections.Generic;

namespace ELDETEC.Importacao
{
    /// <summary>
    /// O formato de um arquivo de importação: o separador e os campos escolhidos, na ordem das colunas.
    /// </summary>
    public class FormatoImportacao
    {
        public FormatoImportacao()
        {
            Separador = ';';
            Campos = new List<CampoEscolhido>();
        }

        public char Separador { get; set; }

        public List<CampoEscolhido> Campos { get; set; }

        public IEnumerable<CampoEscolhido> GetCamposEscolhidos()
        {
            return Campos;
        }
    }
}

using System.Collections.Generic;

namespace ELDETEC.Importacao
{
    /// <summary>
    /// O resultado de uma importação: linhas lidas, objetos gravados e as linhas rejeitadas com o motivo.
    /// </summary>
    public class ResultadoImportacao
    {
        public ResultadoImportacao()
        {
            Erros = new List<string>();
        }

        public int LinhasLidas { get; set; }

        public int Gravados { get; set; }

        public List<string> Erros { get; private set; }
    }
}

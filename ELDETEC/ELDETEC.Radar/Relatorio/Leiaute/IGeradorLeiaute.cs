using System.Collections.Generic;

namespace ELDETEC.Radar.Relatorio.Leiaute
{
    /// <summary>
    /// Gerador de um documento (leiaute) do Radar.
    /// </summary>
    public interface IGeradorLeiaute
    {
        string Sigla { get; }

        void SetDesktop(string desktop);

        void TrocaEmpresa(AbreEmpresaResult empresa);

        /// <summary>
        /// O documento em HTML: título, pares rótulo/valor e uma tabela.
        /// </summary>
        string GeraHtml(IEnumerable<KeyValuePair<string, string>> campos, string[] colunas, IEnumerable<string[]> linhas);
    }
}

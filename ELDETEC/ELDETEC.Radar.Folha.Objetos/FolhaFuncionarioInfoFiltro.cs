/*
 * Gathers criteria for selecting payroll information records: calculation ids, employee ids,
 * information kinds and a competence range. The setters are private, so each list stays the
 * instance made in the constructor and is never null.
 */
using System.Collections.Generic;

namespace ELDETEC.Radar.Folha.Objetos
{
    public class FolhaFuncionarioInfoFiltro
    {
        public FolhaFuncionarioInfoFiltro()
        {
            Calculos = new List<uint>();
            Funcionarios = new List<uint>();
            TiposInformacao = new List<TipoInformacaoFolha>();
        }

        public List<uint> Calculos { get; private set; }
        public List<uint> Funcionarios { get; private set; }
        public List<TipoInformacaoFolha> TiposInformacao { get; private set; }
        public Competencia CompetenciaInicial { get; set; }
        public Competencia CompetenciaFinal { get; set; }

        /// <summary>
        /// Duplicates are not checked, so adding the same id twice stores it twice.
        /// </summary>
        public void AdicionaCalculo(uint idCalculo)
        {
            Calculos.Add(idCalculo);
        }

        public void AdicionaFuncionario(uint idFuncionario)
        {
            Funcionarios.Add(idFuncionario);
        }

        public void AdicionaTipoInformacao(TipoInformacaoFolha tipo)
        {
            TiposInformacao.Add(tipo);
        }
    }
}

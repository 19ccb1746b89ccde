using System.Collections.Generic;
using ELDETEC.Radar.Objetos;

namespace ELDETEC.Radar.Folha.Objetos
{
    /// <summary>
    /// Grupo de filiais da empresa; a DIRF centralizada sai em nome da filial centralizadora.
    /// </summary>
    public class SubEmpresa
    {
        public SubEmpresa()
        {
            Filiais = new List<uint>();
        }

        public List<uint> Filiais { get; set; }

        public Filial DIRFCentralizadora { get; set; }
    }
}

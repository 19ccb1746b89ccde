/*
 * Carries the records selected in a TerceiroTreeView: an empty sequence for the root node,
 * otherwise the node's one record.
 */
using System;
using System.Collections.Generic;
using ELDETEC.Radar.Folha.Objetos;

namespace ELDETEC.Radar.Folha.Windows
{
    public class TerceiroTreeViewEventArgs : EventArgs
    {
        public TerceiroTreeViewEventArgs(IEnumerable<TerceiroBase> terceirosSelecionados)
        {
            TerceirosSelecionados = terceirosSelecionados;
        }

        public IEnumerable<TerceiroBase> TerceirosSelecionados { get; private set; }
    }
}

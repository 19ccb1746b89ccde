using System.Linq;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Folha.Objetos;

namespace ELDETEC.Radar.Folha.Biz
{
    public class EventoBiz : BaseBiz
    {
        /// <summary>
        /// O evento da tabela de eventos (EventoFolha.xml); a tabela não muda por competência aqui.
        /// </summary>
        public EventoFolha Le(uint id, Competencia competencia)
        {
            return LeLista<EventoFolha>().FirstOrDefault(e => e.Id == id);
        }
    }
}

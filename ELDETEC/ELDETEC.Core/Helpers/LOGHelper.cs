using System;
using System.Diagnostics;

namespace ELDETEC.Helpers
{
    public static class LOGHelper
    {
        /// <summary>
        /// Grava no log de eventos; chamado dentro de blocos catch, por isso nunca lança.
        /// </summary>
        public static void WriteEventLog(string mensagem, string origem, EventLogEntryType tipo)
        {
            try
            {
                EventLog.WriteEntry(origem, mensagem, tipo);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0}: {1}\n{2}", origem, mensagem, ex.Message);
            }
        }
    }
}

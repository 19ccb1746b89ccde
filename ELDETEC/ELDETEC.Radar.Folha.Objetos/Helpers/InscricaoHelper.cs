using System.Linq;

namespace ELDETEC.Radar.Folha.Objetos.Helpers
{
    public static class InscricaoHelper
    {
        /// <summary>
        /// A inscrição não tem nenhum dígito de 1 a 9 (vazia ou só zeros).
        /// </summary>
        public static bool EhInscricaoZerada(string inscricao)
        {
            return inscricao == null || !inscricao.Any(c => c >= '1' && c <= '9');
        }
    }
}

using System.Linq;
using ELDETEC.Helpers;
using ELDETEC.Radar.Folha.Objetos;

namespace ELDETEC.Radar.Folha.Biz.Helpers
{
    public class EmpresaHierarquiaHelper
    {
        private readonly AbreEmpresaResult empresa;

        public EmpresaHierarquiaHelper(AbreEmpresaResult empresa)
        {
            this.empresa = empresa;
        }

        /// <summary>
        /// A subempresa da filial (SubEmpresa.xml); uma vazia quando a filial não está em nenhuma.
        /// </summary>
        public SubEmpresa GetSubEmpresaPorIdFilial(uint idFilial)
        {
            return ArquivoXmlHelper.LeLista<SubEmpresa>(empresa.GetArquivo("SubEmpresa.xml")).FirstOrDefault(s => s.Filiais.Contains(idFilial)) ?? new SubEmpresa();
        }
    }
}

using System.Linq;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Folha.Objetos;

namespace ELDETEC.Radar.Folha.Biz
{
    /// <summary>
    /// Os terceiros da empresa (Terceiros.xml).
    /// </summary>
    public class TerceiroBiz : BaseBiz
    {
        public TerceiroBiz(AbreEmpresaResult empresa) : base(empresa)
        {
        }

        public TerceiroBase Le(ushort id)
        {
            return ELDETEC.Helpers.ArquivoXmlHelper.LeLista<TerceiroBase>(Empresa.GetArquivo("Terceiros.xml")).FirstOrDefault(t => t.Id == id);
        }
    }
}

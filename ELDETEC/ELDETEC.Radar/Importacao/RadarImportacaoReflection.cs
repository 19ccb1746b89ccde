using System;
using System.Reflection;
using ELDETEC.Importacao;

namespace ELDETEC.Radar.Importacao
{
    /// <summary>
    /// Importação na empresa aberta (RadarInstance.EmpresaAtual): cada objeto aceito é gravado pelo método Grava
    /// da classe tipoBiz, construída com a empresa.
    /// </summary>
    public abstract class RadarImportacaoReflection : ImportacaoReflection
    {
        protected RadarImportacaoReflection(CampoDisponivelReflection[] camposDisponiveis, string tipoObjeto, string tipoBiz)
            : base(camposDisponiveis, tipoObjeto, tipoBiz)
        { }

        protected override void Grava(object objeto)
        {
            Type tipo = Type.GetType(TipoBiz, true);
            object biz = Activator.CreateInstance(tipo, RadarInstance.EmpresaAtual);
            tipo.InvokeMember("Grava", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, biz, new[] { objeto });
        }
    }
}

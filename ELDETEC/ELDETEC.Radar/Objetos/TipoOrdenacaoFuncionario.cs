/*
 * The orders employees can be sorted by; Codigo is the only one.
 */
namespace ELDETEC.Radar.Objetos
{
    public enum TipoOrdenacaoFuncionario
    {
        Codigo
    }
}

/*
 * Three centralization roles: separate, centralizing and centralized.
 */
namespace ELDETEC.Radar.Folha.Objetos
{
    public enum TipoCentralizacao
    {
        Separado,
        Centralizadora,
        Centralizada
    }
}

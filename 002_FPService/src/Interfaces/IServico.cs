/*
 * Contract for a service that does its work in a single Executar call.
 */
namespace FPService.Interfaces
{
    public interface IServico
    {
        void Executar();
    }
}

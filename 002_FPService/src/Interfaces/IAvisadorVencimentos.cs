/*
 * Contract for sending expiry notices built from a list of occurrences.
 */
using System.Collections.Generic;
using FPService.Dominio;

namespace FPService.Interfaces
{
    public interface IAvisadorVencimentos
    {
        void Avisar(IList<Ocorrencia> ocorrencias);
    }
}

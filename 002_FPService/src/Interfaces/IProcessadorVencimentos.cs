/*
 * Contract for turning employees into expiry occurrences, with a check on whether to run.
 */
using System.Collections.Generic;
using ELDETEC.Radar.Objetos;
using FPService.Dominio;

namespace FPService.Interfaces
{
    public interface IProcessadorVencimentos
    {
        IEnumerable<Ocorrencia> Processar(IEnumerable<Funcionario> funcionarios);

        bool ProcessamentoAtivado();
    }
}

/*
 * Pairs a salary value with its kind: fixed, or taken from payroll information.
 */
namespace ELDETEC.Radar.Folha.Objetos
{
    public class SalarioBaseCalculo
    {
        public TipoSalario TipoSalario { get; set; }
        public decimal ValorSalario { get; set; }
    }
}

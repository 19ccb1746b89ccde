/*
 * Registers the PortalEmpregado area route. It also defines a descriptor that pairs a label with a
 * controller and action and can nest child descriptors.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace RadarWebNetMVC.Areas.PortalEmpregado
{
    public class PortalEmpregadoAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "PortalEmpregado";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // With these defaults, "PortalEmpregado" alone maps to Login/Index and
            // "PortalEmpregado/Recibo" maps to Recibo/Index. The id segment may be left out.
            context.MapRoute(
                "PortalEmpregado_default",
                "PortalEmpregado/{controller}/{action}/{id}",
                new { action = "Index", controller = "Login", id = UrlParameter.Optional, area = "PortalEmpregado" }
            );
        }
    }

    /// <summary>
    /// Its fields are readonly and set only in the constructor, so an instance cannot change after
    /// it is built.
    /// </summary>
    public sealed class DefinicaoRecursoDisponivel
    {
        public readonly string Descricao;
        public readonly string Controller;
        public readonly string Action;
        public readonly IEnumerable<DefinicaoRecursoDisponivel> SubItens;

        public DefinicaoRecursoDisponivel(string descricao, string controller, string action, IEnumerable<DefinicaoRecursoDisponivel> subItens = null)
        {
            Descricao = descricao;
            Controller = controller;
            Action = action;
            // SubItens is never null: omitting it gives an empty list, so callers can enumerate it
            // without a check.
            SubItens = subItens ?? new List<DefinicaoRecursoDisponivel>();
        }
    }
}

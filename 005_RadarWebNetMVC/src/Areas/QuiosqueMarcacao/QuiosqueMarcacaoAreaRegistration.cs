/*
 * Registers the kiosk area's route. For example, "QuiosqueMarcacao" alone maps to Home/Index, and
 * "QuiosqueMarcacao/X/Y/5" to controller X, action Y, id 5.
 */
using System.Web.Mvc;

namespace RadarWebNetMVC.Areas.QuiosqueMarcacao
{
    public class QuiosqueMarcacaoAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "QuiosqueMarcacao";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "QuiosqueMarcacao_default",
                "QuiosqueMarcacao/{controller}/{action}/{id}",
                new { action = "Index", controller = "Home", id = UrlParameter.Optional, area = "QuiosqueMarcacao" }
            );
        }
    }
}

using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace RadarWebNetMVC.Extensions
{
    public static class ControllerExtensions
    {
        public static HttpCookie ObterCookie(this Controller controller, string nome)
        {
            return controller.Request.Cookies[nome];
        }

        /// <summary>
        /// Grava os valores num cookie com o nome dado, guardado por dez anos como o de login.
        /// </summary>
        public static void SalvarCookie(this Controller controller, IDictionary<string, string> valores, string nome)
        {
            var cookie = new HttpCookie(nome);
            foreach (var valor in valores)
                cookie.Values[valor.Key] = valor.Value;
            cookie.Expires = DateTime.Now.AddYears(10);
            controller.Response.Cookies.Add(cookie);
        }
    }
}

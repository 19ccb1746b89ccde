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
        /// Grava os valores num cookie com o nome dado, guardado por dez anos como o de login; cada valor vai
        /// codificado (HttpUtility.UrlEncode), pois um ';' cru encerraria o cookie: quem o lê o decodifica.
        /// </summary>
        public static void SalvarCookie(this Controller controller, IDictionary<string, string> valores, string nome)
        {
            var cookie = new HttpCookie(nome);
            foreach (var valor in valores)
                cookie.Values[valor.Key] = HttpUtility.UrlEncode(valor.Value);
            cookie.Expires = DateTime.Now.AddYears(10);
            controller.Response.Cookies.Add(cookie);
        }
    }
}

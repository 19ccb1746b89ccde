using System;
using System.ComponentModel;
using System.Reflection;

namespace ELDETEC
{
    public static class EnumHelper
    {
        /// <summary>
        /// Texto do atributo Description do valor; sem ele, o nome do valor.
        /// </summary>
        public static string GetDescricao(this Enum valor)
        {
            FieldInfo campo = valor.GetType().GetField(valor.ToString());
            var descricao = campo == null ? null : campo.GetCustomAttribute<DescriptionAttribute>();
            return descricao != null ? descricao.Description : valor.ToString();
        }
    }
}

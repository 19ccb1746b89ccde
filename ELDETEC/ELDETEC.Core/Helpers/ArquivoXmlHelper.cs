using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ELDETEC.Helpers
{
    /// <summary>
    /// Leitura e gravação dos arquivos XML de dados (XmlSerializer).
    /// </summary>
    public static class ArquivoXmlHelper
    {
        public static T Le<T>(string arquivo) where T : class
        {
            return (T)Le(arquivo, typeof(T));
        }

        /// <summary>
        /// O conteúdo do arquivo como o tipo dado (conhecido só em tempo de execução), ou null sem o arquivo.
        /// </summary>
        public static object Le(string arquivo, Type tipo)
        {
            if (!File.Exists(arquivo))
                return null;

            using (var stream = File.OpenRead(arquivo))
                return new XmlSerializer(tipo).Deserialize(stream);
        }

        public static List<T> LeLista<T>(string arquivo)
        {
            return Le<List<T>>(arquivo) ?? new List<T>();
        }

        public static void Grava<T>(string arquivo, T dados)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(arquivo)));
            using (var stream = File.Create(arquivo))
                new XmlSerializer(typeof(T)).Serialize(stream, dados);
        }
    }
}

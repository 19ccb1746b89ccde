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
            if (!File.Exists(arquivo))
                return null;

            using (var stream = File.OpenRead(arquivo))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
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

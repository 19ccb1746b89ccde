/*
 * Turns each nonblank line of a delimited file into a new object of a type named by a string,
 * setting properties by reflection. The constructor resolves the type and keeps the importable
 * fields. FormatoAtual must be set before Importa, which maps the format's chosen fields to
 * columns by position, converts each text with pt-BR rules and hands the object to the subclass's
 * Grava. A failure on one line is recorded in ResultadoImportacao.Erros, and the loop goes on to
 * the next line.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ELDETEC.Importacao
{
    /// <summary>
    /// Importação de um arquivo delimitado: cada linha vira um objeto do tipo dado, com os campos do formato
    /// atribuídos por reflexão na ordem das colunas; a linha com qualquer erro é rejeitada e as outras seguem.
    /// </summary>
    public abstract class ImportacaoReflection
    {
        /// <summary>
        /// pt-BR makes Convert.ChangeType read "1.234,56" as 1234.56 and dates as dd/MM/yyyy.
        /// </summary>
        private static readonly CultureInfo ptBR = new CultureInfo("pt-BR");

        private readonly CampoDisponivelReflection[] camposDisponiveis;
        private readonly Type tipoObjeto;

        protected ImportacaoReflection(CampoDisponivelReflection[] camposDisponiveis, string tipoObjeto, string tipoBiz)
        {
            this.camposDisponiveis = camposDisponiveis;
            // throwOnError is true, so a name that cannot be resolved fails here in the
            // constructor, not during import.
            this.tipoObjeto = Type.GetType(tipoObjeto, true);
            TipoBiz = tipoBiz;
        }

        public FormatoImportacao FormatoAtual { get; set; }

        protected string TipoBiz { get; private set; }

        public ResultadoImportacao Importa(string arquivo)
        {
            var resultado = new ResultadoImportacao();
            string[] linhas = File.ReadAllLines(arquivo);
            // n is 1-based so that messages number lines as an editor does. Blank lines still
            // advance n but are not counted in LinhasLidas.
            for (int n = 1; n <= linhas.Length; n++)
            {
                if (linhas[n - 1].Trim().Length == 0)
                    continue;

                resultado.LinhasLidas++;
                try
                {
                    object objeto = Activator.CreateInstance(tipoObjeto);
                    // A plain split with no quoting: a separator inside a value shifts every later
                    // column.
                    string[] colunas = linhas[n - 1].Split(FormatoAtual.Separador);
                    int i = 0;
                    foreach (CampoEscolhido escolhido in FormatoAtual.GetCamposEscolhidos())
                    {
                        // A chosen code absent from camposDisponiveis rejects every line of the
                        // file.
                        CampoDisponivelReflection campo = camposDisponiveis.FirstOrDefault(c => c.Codigo == escolhido.Codigo);
                        if (campo == null)
                            throw new ImportacaoException(string.Format("Campo {0} não disponível para esta importação", escolhido.Codigo));

                        // Missing trailing columns become empty text. Columns beyond the chosen
                        // fields are ignored.
                        string texto = i < colunas.Length ? colunas[i].Trim() : "";
                        i++;
                        SetValorReflection(objeto, campo, Converte(texto, GetPropriedade(tipoObjeto, campo.Propriedade).PropertyType));
                    }
                    // Grava runs only after every field is set. An exception from it also rejects
                    // the line and leaves Gravados unchanged.
                    Grava(objeto);
                    resultado.Gravados++;
                }
                catch (Exception ex)
                {
                    // Reflection wraps exceptions thrown by property getters and setters in
                    // TargetInvocationException; unwrapping it reports the real message.
                    if (ex is TargetInvocationException && ex.InnerException != null)
                        ex = ex.InnerException;
                    resultado.Erros.Add(string.Format("Linha {0}: {1}", n, ex.Message));
                }
            }
            return resultado;
        }

        /// <summary>
        /// Atribui o valor à propriedade do campo (caminho com pontos) no objeto.
        /// </summary>
        protected virtual void SetValorReflection(object objeto, CampoDisponivelReflection campo, object valor)
        {
            // For "INSSBase.Vlr", INSSBase is read from the object and Vlr is set on that result.
            // Each intermediate property must already hold an object; a null one makes the next
            // step throw, and the line is rejected.
            string[] nomes = campo.Propriedade.Split('.');
            for (int i = 0; i < nomes.Length - 1; i++)
                objeto = GetPropriedade(objeto.GetType(), nomes[i]).GetValue(objeto, null);

            GetPropriedade(objeto.GetType(), nomes[nomes.Length - 1]).SetValue(objeto, valor, null);
        }

        /// <summary>
        /// Grava um objeto importado.
        /// </summary>
        protected abstract void Grava(object objeto);

        /// <summary>
        /// Walks the dotted path through each property's declared type and returns the last
        /// property. Importa uses its PropertyType as the conversion target.
        /// </summary>
        private static PropertyInfo GetPropriedade(Type tipo, string caminho)
        {
            PropertyInfo propriedade = null;
            foreach (string nome in caminho.Split('.'))
            {
                propriedade = tipo.GetProperty(nome);
                if (propriedade == null)
                    throw new ImportacaoException(string.Format("Propriedade {0} não encontrada em {1}", nome, tipo.Name));
                tipo = propriedade.PropertyType;
            }
            return propriedade;
        }

        private static object Converte(string texto, Type tipo)
        {
            // Empty text becomes the default value of a non-nullable value type ("" to int gives
            // 0) and null for nullable or reference types ("" to int? gives null).
            if (texto.Length == 0)
                return tipo.IsValueType && Nullable.GetUnderlyingType(tipo) == null ? Activator.CreateInstance(tipo) : null;
            tipo = Nullable.GetUnderlyingType(tipo) ?? tipo;
            // Enum text matches member names ignoring case, or numeric text.
            if (tipo.IsEnum)
                return Enum.Parse(tipo, texto, true);
            // Text that cannot be converted throws here and rejects the line; "12,5" for a decimal
            // property gives 12.5.
            return Convert.ChangeType(texto, tipo, ptBR);
        }
    }
}

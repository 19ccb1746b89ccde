// Exemplo: faz a parte do programa hospedeiro da importação (abre a empresa, monta o importador com os campos
// disponíveis e o formato escolhido, importa o arquivo e mostra o resultado).
// Uso: FPPagExemplo <empresa> contribuinte|produtor|cooperativa "<códigos dos campos, na ordem das colunas>" <arquivo>
using System;
using System.Linq;
using ELDETEC.Importacao;
using ELDETEC.Radar;
using FPPag;

namespace FPPagExemplo
{
    static class Program
    {
        /// <summary>
        /// Assembly-qualified type names in the form "Type, Assembly", passed to the importers as
        /// strings; the cooperative importer gets its own payment object type and shares the
        /// business class.
        /// </summary>
        const string Pagto = "ELDETEC.Radar.Folha.Objetos.PagtoTerceiro, ELDETEC.Radar.Folha.Objetos";
        const string PagtoCooperativa = "ELDETEC.Radar.Folha.Objetos.PagtoTerceiroCooperativa, ELDETEC.Radar.Folha.Objetos";
        const string Biz = "ELDETEC.Radar.Folha.Biz.PagtoTerceiroBiz, ELDETEC.Radar.Folha.Biz";

        /// <summary>
        /// Each available field pairs a numeric code with a property path; the codes given in the
        /// third argument choose among these.
        /// </summary>
        static readonly CampoDisponivelReflection[] Campos =
        {
            new CampoDisponivelReflection(3, "IdTerceiro"),
            new CampoDisponivelReflection(8, "Valor"),
            new CampoDisponivelReflection(9, "INSSBase.Vlr")
        };

        /// <summary>
        /// Concat keeps the three common fields first and adds three more for cooperatives, so
        /// codes 3, 8 and 9 work with every importer.
        /// </summary>
        static readonly CampoDisponivelReflection[] CamposCooperativa = Campos.Concat(new[]
        {
            new CampoDisponivelReflection(30, "ValorMateriaisEquipamentos"),
            new CampoDisponivelReflection(31, "ValorServicos"),
            new CampoDisponivelReflection(32, "ValorDeducoes")
        }).ToArray();

        static int Main(string[] args)
        {
            // Exactly four arguments are required; otherwise the usage text goes to standard error
            // and the exit code is 2.
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Uso: FPPagExemplo <empresa> contribuinte|produtor|cooperativa \"3;8\" <arquivo>");
                return 2;
            }

            // The company is opened before any importer is built.
            RadarInstance.AbreEmpresa(args[0]);
            ELDETEC.Radar.Importacao.RadarImportacaoReflection importacao;
            switch (args[1])
            {
                case "contribuinte": importacao = new ImportacaoContribuinteIndividual(Campos, Pagto, Biz); break;
                case "produtor": importacao = new ImportacaoProdutorRural(Campos, Pagto, Biz); break;
                case "cooperativa": importacao = new ImportacaoCooperativaTrabalho(CamposCooperativa, PagtoCooperativa, Biz); break;
                // An unknown importer kind also exits with code 2, before the field codes are
                // parsed.
                default: Console.Error.WriteLine("Importação desconhecida: " + args[1]); return 2;
            }

            var formato = new FormatoImportacao();
            // The codes are split on ';' and parsed with int.Parse, so "3;8" picks codes 3 and 8
            // in column order; a non-numeric or empty piece, as in "3;", throws FormatException.
            formato.Campos.AddRange(args[2].Split(';').Select(c => new CampoEscolhido(int.Parse(c))));
            importacao.FormatoAtual = formato;

            // The format has to be assigned before this call.
            ResultadoImportacao resultado = importacao.Importa(args[3]);
            Console.WriteLine("Linhas lidas: {0}", resultado.LinhasLidas);
            Console.WriteLine("Gravados: {0}", resultado.Gravados);
            // The rejected count is the number of error messages, each printed below; the exit
            // code is 0 even when lines were rejected.
            Console.WriteLine("Rejeitados: {0}", resultado.Erros.Count);
            foreach (string erro in resultado.Erros)
                Console.WriteLine(erro);
            return 0;
        }
    }
}

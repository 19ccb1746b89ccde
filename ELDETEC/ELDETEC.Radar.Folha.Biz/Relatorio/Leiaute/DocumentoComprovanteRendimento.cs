/*
 * Builds one HTML income statement per employee for the filter's calendar year and sends them all
 * in a single email. The responsible person is looked up first. ContextoComprovanteRendimentos
 * then loads the year's statements for the selected employees. Each statement becomes header
 * fields plus an eleven-row table, rendered by the generator. EnvioDocumento sends the result and
 * returns false when no statement was found.
 */
using System.Collections.Generic;
using System.Linq;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Folha.Biz;
using ELDETEC.Radar.Objetos;
using ELDETEC.Radar.Relatorio.Leiaute;

namespace ELDETEC.Radar.Folha.Relatorio.Leiaute
{
    /// <summary>
    /// O comprovante de rendimentos do ano dos empregados selecionados, gerado pelo leiaute e enviado
    /// por e-mail. Stand-in do renderizador de leiautes da suíte: o documento é HTML simples (GeradorLeiautes).
    /// </summary>
    public static class DocumentoComprovanteRendimento
    {
        public static bool EncaminharEmail(AbreEmpresaResult empresa, IGeradorLeiaute gerador, FiltroDIRF filtro, string de, string assunto, string mensagem, string[] para)
        {
            // First throws InvalidOperationException when no responsible person has
            // filtro.IdResponsavel, before anything is generated.
            var responsavel = new ResponsavelBiz { Empresa = empresa }.Busca().First(r => r.Id == filtro.IdResponsavel);
            var contexto = new ContextoComprovanteRendimentos(empresa, filtro.AnoCalendario);
            // All employees are passed in; the context applies the filter's IdsSelecionados and
            // year.
            contexto.CarregaComprovanteFuncionario(new FuncionarioBiz(empresa).Busca(), filtro);

            // One document per loaded statement, in the order they appear in
            // ComprovanteRendimentos.xml.
            var documentos = contexto.ValoresComprovante.Select(c =>
            {
                // Beneficiario was set to the Funcionario by CarregaComprovanteFuncionario.
                var funcionario = (Funcionario)c.Beneficiario;
                var campos = new Dictionary<string, string>
                {
                    { "Ano-calendário", filtro.AnoCalendario.ToString() },
                    { "Beneficiário", string.Format("{0} (CPF {1})", funcionario.Nome, funcionario.CPF) },
                    { "Responsável pelas informações", responsavel.Nome }
                };
                // Each row is a label and its amount formatted in pt-BR with two decimals, for
                // example 1234.5 shown as "1.234,50".
                var linhas = new[]
                {
                    new[] { "Total dos rendimentos", EnvioDocumento.Valor(c.TotalRendimentos) },
                    new[] { "Contribuição previdenciária oficial", EnvioDocumento.Valor(c.ValorINSSMensais) },
                    new[] { "Previdência privada", EnvioDocumento.Valor(c.ValorPrevPrivada) },
                    new[] { "Pensão alimentícia", EnvioDocumento.Valor(c.ValorPensaoAlimenticia) },
                    new[] { "Imposto de renda retido", EnvioDocumento.Valor(c.ValorIRRF) },
                    new[] { "Diárias e ajudas de custo", EnvioDocumento.Valor(c.ValorDiariasAjuda) },
                    new[] { "Indenizações por rescisão", EnvioDocumento.Valor(c.ValorAvisoPrevio) },
                    new[] { "Outros rendimentos isentos", EnvioDocumento.Valor(c.ValorIsentosOutros) },
                    new[] { "13º salário", EnvioDocumento.Valor(c.Valor13) },
                    new[] { "IRRF sobre 13º salário", EnvioDocumento.Valor(c.ValorIRRF13) },
                    new[] { "Outros rendimentos tributáveis", EnvioDocumento.Valor(c.ValorOutrosRendimentos) }
                };
                return gerador.GeraHtml(campos, new[] { "Rendimento", "Valor" }, linhas);
            }).ToList();

            // The generator's Sigla names the attachments; false comes back without sending when
            // the list is empty.
            return EnvioDocumento.Envia(de, para, assunto, mensagem, gerador.Sigla, documentos);
        }
    }
}

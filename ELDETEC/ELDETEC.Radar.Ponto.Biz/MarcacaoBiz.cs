/*
 * Stores and queries time punches kept in the company's Marcacao.xml.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELDETEC.Radar.Biz;
using ELDETEC.Radar.Ponto.Objetos;

namespace ELDETEC.Radar.Ponto.Biz
{
    public class MarcacaoBiz : BaseBiz
    {
        public MarcacaoBiz(AbreEmpresaResult empresa) : base(empresa)
        {
        }

        public void Adiciona(Marcacao marcacao)
        {
            // The whole list is read, then extended and rewritten for each added punch.
            var marcacoes = LeLista<Marcacao>();
            marcacoes.Add(marcacao);
            GravaLista(marcacoes);
        }

        public IEnumerable<Marcacao> Busca(uint idFuncionario, DateTime dia)
        {
            // Matches by calendar day only, ignoring the time, and orders punches by time.
            // Filtering is deferred until the result is enumerated.
            return LeLista<Marcacao>().Where(m => m.IdFuncionario == idFuncionario && m.Data.Date == dia.Date).OrderBy(m => m.Data);
        }
    }
}

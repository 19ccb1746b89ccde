/*
 * Carries the data of one pay slip to the portal views. ReciboModel holds the company, employee
 * and period header, the list of payroll events and the totals, and Evento is one line of that
 * list. ReciboService.ObterRecibo fills every settable value; only TotalLiquido is computed here.
 */
using System;
using System.Collections.Generic;
using ELDETEC.Radar.Objetos;

namespace RadarWebNetMVC.Areas.PortalEmpregado.Models
{
    public class ReciboModel
    {
        public string RazaoSocial { get; set; }
        public string EnderecoEmpresa { get; set; }
        public string MunicipioEmpresa { get; set; }
        public string CnpjCei { get; set; }
        public string UF { get; set; }
        public string PeriodoFolha { get; set; }
        public DateTime DataAdmissao { get; set; }
        public uint Codigo { get; set; }
        public string NomeFuncionario { get; set; }
        public string CBO { get; set; }
        public string Departamento { get; set; }
        public string Cargo { get; set; }
        public IEnumerable<Evento> Eventos { get; set; }
        public string Mensagem { get; set; }
        public decimal SalarioBase { get; set; }
        public decimal SalarioContrINSS { get; set; }
        public decimal BaseCalculoFGTS { get; set; }
        public decimal FGTSDoMes { get; set; }
        public decimal BaseCalculoIRPF { get; set; }
        public decimal FaixaIRPF { get; set; }
        public decimal TotalDescontos{get;set;}
        public decimal TotalVencimentos { get; set; }
        /// <summary>
        /// Computed on each read, so it follows later changes to either total; vencimentos of
        /// 3000.00 and descontos of 450.50 give 2549.50.
        /// </summary>
        public decimal TotalLiquido { get { return TotalVencimentos - TotalDescontos; } }
        public ELDETEC.MesAno Competencia { get; set; }
        public TipoFolha TipoFolha { get; set; }
        public DateTime DataPagamento { get; set; }
    }

    /// <summary>
    /// ReciboService fills either Vencimento or Desconto from the calculated value and leaves the
    /// other at zero; Referencia is copied as calculated.
    /// </summary>
    public class Evento
    {
        public ushort Codigo { get; set; }

        public string Descricao { get; set; }

        public decimal Referencia { get; set; }

        public decimal Vencimento { get; set; }

        public decimal Desconto { get; set; }
    }
}

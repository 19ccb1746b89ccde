/*
 * Decides from a company's configured expiry communications whether family-allowance document
 * expiries are processed, and finds the twice-yearly school-attendance deadline window. The
 * communications are copied into a list once, at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELDETEC.Extensions;
using ELDETEC.Radar;
using ELDETEC.Radar.Folha.Objetos;
using FPService.Interfaces;
using DateTimeHelper = ELDETEC.DateTimeHelper;

namespace FPService.Servicos.Processadores
{
    public partial class ProcessadorDocumentosSalarioFamilia : Processador, IProcessadorVencimentos
    {
        private readonly List<ComunicacaoVencimento> comunicadoVencimentos;

        public ProcessadorDocumentosSalarioFamilia(AbreEmpresaResult empresa, IEnumerable<ComunicacaoVencimento> comunicadoVencimentos)
            : base(empresa)
        {
            this.comunicadoVencimentos = comunicadoVencimentos.ToList();
        }

        /// <summary>
        /// Checks May before November. With dias 10 and ultimoDiaMaio on 31 May, the window runs
        /// from 21 to 31 May, and a hit sets dataVencimento to 31 May. Outside both windows it
        /// returns false with DateTime.MinValue.
        /// </summary>
        private bool HojeDeveVerificarVencimentoFrequenciaEscolar(int dias, DateTime ultimoDiaMaio, DateTime ultimoDiaNovembro, out DateTime dataVencimento)
        {
            if (DateTimeHelper.Today.EstaEntre(ultimoDiaMaio.SubtractDays(dias), ultimoDiaMaio))
            {
                dataVencimento = ultimoDiaMaio;
                return true;
            }

            if (DateTimeHelper.Today.EstaEntre(ultimoDiaNovembro.SubtractDays(dias), ultimoDiaNovembro))
            {
                dataVencimento = ultimoDiaNovembro;
                return true;
            }

            dataVencimento = DateTime.MinValue;
            return false;
        }

        public bool ProcessamentoAtivado()
        {
            // At least one communication must carry both flags; an empty list gives false.
            if (comunicadoVencimentos != null)
                return comunicadoVencimentos.Any(x => x.TipoVencimento.HasFlag(TipoVencimento.SalarioFamilia) && x.TipoOpcaoVencimentos.HasFlag(TipoOpcaoVencimento.Documento));
            return false;
        }
    }
}

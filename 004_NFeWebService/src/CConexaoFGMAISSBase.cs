/*
 * Holds the string fields of one NFSe result (numbers, dates, link, status, return text) in a
 * nested disposable class whose Dispose(bool) does no work.
 */
using System;

internal struct CConexaoFGMAISSBase {

	public class RetornoFGMaissNFSe : IDisposable {
		public string CodigoAutenticacao;
		public string ControlePrefeitura;
		public string DataEmissao;
		public string HoraEmissao;
		public string Link;
		public string NumeroNFSe;
		public string NumeroRPS;
		public string StatusCancelamento;
		public string Retorno;

		public RetornoFGMaissNFSe() {
		}

		private void this_Paranoia() {
		}

		protected virtual void Dispose(bool bDisposing) {
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

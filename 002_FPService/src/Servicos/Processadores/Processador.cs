using ELDETEC.Radar;
using ELDETEC.Radar.Data;
using ELDETEC.Radar.Objetos;

namespace FPService.Servicos.Processadores
{
	/// <summary>
	/// Base para processadores de ocorrências de vencimentos, 
	/// com leitura de cargo e de estabilidade
	/// </summary>
	public class Processador
	{
		protected readonly AbreEmpresaResult empresa;

		public Processador(AbreEmpresaResult empresa)
		{
			this.empresa = empresa;
		}

		/// <summary>
		/// Returns an empty string when the position is not found, so callers never receive null.
		/// </summary>
		protected string LeCargo(ushort idCargo)
		{
			Cargo cargo = CargoDataService.Instance.Le(empresa, idCargo);

			if (cargo != null)
			{
				return cargo.Descricao;
			}

			return "";
		}

		/// <summary>
		/// Returns an empty string when the stability type is not found, so the text is never null.
		/// </summary>
		protected string LeEstabilidade(ushort codigoEstabilidade)
		{
			var tipoEstabilidade = EstabilidadeDataService.Instance.Le(codigoEstabilidade);

			if (tipoEstabilidade != null)
			{
				return tipoEstabilidade.Descricao;
			}

			return string.Empty;
		}
	}
}

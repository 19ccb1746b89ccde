using System;
using System.Linq;
using System.Windows.Forms;
using ELDETEC.Radar;

namespace FPTerc
{
	static class Program
	{
		/// <summary>
		/// Abre a empresa dada (ou a primeira instalada com a Folha) e mostra o cadastro de terceiros.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			string empresa;
			try
			{
				empresa = EscolheEmpresa(args);
			}
			catch (ArgumentException ex)
			{
				Console.Error.WriteLine(ex.Message);
				MessageBox.Show(ex.Message, "Cadastro de Terceiros", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 1;
			}
			RadarInstance.AbreEmpresa(empresa);

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
			return 0;
		}

		/// <summary>
		/// A empresa do primeiro argumento, que precisa estar instalada com a Folha, ou a primeira instalada.
		/// </summary>
		internal static string EscolheEmpresa(string[] args)
		{
			string[] empresas = RadarInterop.GetEmpresasInstaladas(Modulo.Folha);
			if (args.Length > 0)
			{
				if (!empresas.Contains(args[0]))
					throw new ArgumentException("Empresa não encontrada: " + args[0]);
				return args[0];
			}
			if (empresas.Length == 0)
				throw new ArgumentException("Nenhuma empresa encontrada");
			return empresas[0];
		}
	}
}

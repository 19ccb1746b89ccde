/*
 * Supplies a fixed service name and a fixed operation name through two overrides.
 */
using RENLELIO;

internal class CWSDL_SEFAZ_NfeRecepcaoEvento : CWSDL_SEFAZ_WCF
{
	/// <summary>
	/// iUF is ignored, so every UF gets the same name.
	/// </summary>
	protected override string OnGetServiceName(ushort iUF)
	{
		return "RecepcaoEvento";
	}

	protected override string OnGetFuncao()
	{
		return "nfeRecepcaoEvento";
	}

	public CWSDL_SEFAZ_NfeRecepcaoEvento()
	{
	}
}

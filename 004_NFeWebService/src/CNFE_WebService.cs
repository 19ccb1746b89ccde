/*
 * Describes one web-service entry: environment, version, service code, SEFAZ, service name,
 * address and WSDL. Every value comes in through the constructor and can be changed later through
 * its property, with no checks.
 */
using System.Web;
using System.Windows.Forms;

internal class CNFE_WebService
{
	private sbyte ambiente;
	private ushort versao;
	private ushort servico;
	private string sefaz;
	private string nomeServico;
	private string endereco;
	private string wsdl;

	/// <summary>
	/// The arguments are stored as given, so null strings and any numeric codes are accepted
	/// unchanged.
	/// </summary>
	public CNFE_WebService(sbyte cAmbiente, ushort iVersao, ushort iServico, string SEFAZ, string Servico, string Endereco, string WSDL)
	{
		ambiente = cAmbiente;
		versao = iVersao;
		servico = iServico;
		sefaz = SEFAZ;
		nomeServico = Servico;
		endereco = Endereco;
		wsdl = WSDL;
	}

	public sbyte m_cAmbiente
	{
		get { return ambiente; }
		set { ambiente = value; }
	}

	public ushort m_iVersao
	{
		get { return versao; }
		set { versao = value; }
	}

	public ushort m_iServico
	{
		get { return servico; }
		set { servico = value; }
	}

	public string m_SEFAZ
	{
		get { return sefaz; }
		set { sefaz = value; }
	}

	public string m_Servico
	{
		get { return nomeServico; }
		set { nomeServico = value; }
	}

	public string m_Endereco
	{
		get { return endereco; }
		set { endereco = value; }
	}

	public string m_WSDL
	{
		get { return wsdl; }
		set { wsdl = value; }
	}
}

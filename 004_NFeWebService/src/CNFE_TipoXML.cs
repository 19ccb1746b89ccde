/*
 * Holds the settings for one XML document type, kept as plain get/set properties with no checks:
 * schema file, version, tag to sign, namespace and two integer codes.
 */
using System.Web;
using System.Windows.Forms;

internal class CNFE_TipoXML
{
	private string arquivoEsquema;
	private string versao;
	private string tagParaAssinar;
	private string namespaceXml;
	private int tipo;
	private int portal;

	/// <summary>
	/// Only the two integers are set here, to 0. The four strings stay null until they are
	/// assigned.
	/// </summary>
	public CNFE_TipoXML()
	{
		tipo = 0;
		portal = 0;
	}

	public string m_ArquivoEsquema
	{
		get { return arquivoEsquema; }
		set { arquivoEsquema = value; }
	}

	public string m_Versao
	{
		get { return versao; }
		set { versao = value; }
	}

	public string m_TagParaAssinar
	{
		get { return tagParaAssinar; }
		set { tagParaAssinar = value; }
	}

	public string m_Namespace
	{
		get { return namespaceXml; }
		set { namespaceXml = value; }
	}

	public int m_iTipo
	{
		get { return tipo; }
		set { tipo = value; }
	}

	public int m_iPortal
	{
		get { return portal; }
		set { portal = value; }
	}
}

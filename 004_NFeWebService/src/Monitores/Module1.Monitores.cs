using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

/// <summary>
/// Module1 members of the NF-e monitors that are not in the repository: the stop request of a monitor
/// (ParadaSolicitada), the choice of the requests of one emission type (FiltrarPorTipoEmissao) and the folder change notifications
/// that the emission monitor waits on (CriarEvento/AguardarEvento), here over FileSystemWatcher.
/// </summary>
internal unsafe partial class Module1
{
	private static readonly HashSet<IntPtr> s_MonitoresParados = new HashSet<IntPtr>();
	private static readonly Dictionary<IntPtr, KeyValuePair<FileSystemWatcher, AutoResetEvent>> s_Notificacoes = new Dictionary<IntPtr, KeyValuePair<FileSystemWatcher, AutoResetEvent>>();
	private static int s_iUltimaNotificacao;

	/// <summary>Asks a monitor to stop: its scan skips what is left (ParadaSolicitada).</summary>
	internal static void PararMonitor(CAutoRun* c)
	{
		lock (s_MonitoresParados) s_MonitoresParados.Add((IntPtr)c);
	}

	/// <summary>True once the monitor was asked to stop.</summary>
	internal static bool ParadaSolicitada(CAutoRun* c)
	{
		lock (s_MonitoresParados) return s_MonitoresParados.Contains((IntPtr)c);
	}

	/// <summary>
	/// The requests whose NF-e has this emission type (ide/tpEmis; none given counts as 1, normal).
	/// </summary>
	internal static List<CWKRadarRVINFeXMLData> FiltrarPorTipoEmissao(CEmissaoNFeServico* c, List<CWKRadarRVINFeXMLData> lista, string tpEmis, string sModelo)
	{
		var resultado = new List<CWKRadarRVINFeXMLData>();
		if (lista == null)
			return resultado;
		foreach (CWKRadarRVINFeXMLData ctrl in lista)
		{
			if (GetTipoEmissao(ctrl) != tpEmis)
				continue;
			resultado.Add(ctrl);
		}
		return resultado;
	}

	internal static string GetTipoEmissao(CWKRadarRVINFeXMLData ctrl)
	{
		System.Xml.XmlNode node = ctrl.m_xmlDoc == null ? null : SelecionarNo(ctrl.m_xmlDoc, "NFe", NameSpaceNFe(), "/descendant::NFe:infNFe/NFe:ide/NFe:tpEmis");
		return node == null || node.InnerText.Length == 0 ? "1" : node.InnerText;
	}

	/// <summary>A change notification handle on a folder; the filter bits are those of NotifyFilters.</summary>
	internal static IntPtr FindFirstChangeNotificationA(sbyte* lpPathName, int bWatchSubtree, uint dwNotifyFilter)
	{
		try
		{
			var evento = new AutoResetEvent(false);
			var observador = new FileSystemWatcher(new string(lpPathName)) { IncludeSubdirectories = bWatchSubtree != 0, NotifyFilter = (NotifyFilters)dwNotifyFilter };
			FileSystemEventHandler sinalizar = (s, e) => evento.Set();
			observador.Created += sinalizar;
			observador.Changed += sinalizar;
			observador.Deleted += sinalizar;
			observador.Renamed += (s, e) => evento.Set();
			observador.EnableRaisingEvents = true;
			lock (s_Notificacoes)
			{
				var h = (IntPtr)(++s_iUltimaNotificacao);
				s_Notificacoes[h] = new KeyValuePair<FileSystemWatcher, AutoResetEvent>(observador, evento);
				return h;
			}
		}
		catch (Exception)
		{
			return (IntPtr)(-1);
		}
	}

	internal static bool FindNextChangeNotification(IntPtr hChangeHandle)
	{
		lock (s_Notificacoes) return s_Notificacoes.ContainsKey(hChangeHandle);
	}

	internal static uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds)
	{
		KeyValuePair<FileSystemWatcher, AutoResetEvent> n;
		lock (s_Notificacoes)
			if (!s_Notificacoes.TryGetValue(hHandle, out n))
				return 0xFFFFFFFF;
		return n.Value.WaitOne((int)dwMilliseconds) ? (uint)WAIT_OBJECT_0 : (uint)WAIT_TIMEOUT;
	}
}

// Stand-in for the COM ADODB Stream (DESIGN.md §5): a text buffer that a CDO message saves itself into
// and that is written to a file in the chosen charset. Only the members that the code calls.
using System.IO;
using System.Text;

namespace ADODB
{
    public enum ConnectModeEnum { adModeUnknown = 0 }
    public enum StreamOpenOptionsEnum { adOpenStreamUnspecified = -1 }
    public enum StreamTypeEnum { adTypeText = 2 }
    public enum SaveOptionsEnum { adSaveCreateOverWrite = 2 }

    public class Stream
    {
        private StringBuilder m_Texto;

        public StreamTypeEnum Type { get; set; } = StreamTypeEnum.adTypeText;
        public string Charset { get; set; } = "unicode";

        public void Open(object Source, ConnectModeEnum Mode, StreamOpenOptionsEnum Options, string UserName, string Password)
        {
            m_Texto = new StringBuilder();
        }

        public void WriteText(string Data)
        {
            m_Texto.Append(Data);
        }

        public void SaveToFile(string FileName, SaveOptionsEnum Options)
        {
            File.WriteAllText(FileName, m_Texto.ToString(), Encoding.GetEncoding(Charset));
        }

        public void Close()
        {
            m_Texto = null;
        }
    }
}

using System.Data.SqlClient;
using System.Data.Sql;
using System.Collections;
using System.EnterpriseServices;
using System.ServiceModel;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// To sort by Date
/// </summary>
internal partial class DateTimeComparer : IComparer
{
}

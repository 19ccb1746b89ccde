/*
 * Provides two static string markers that differ only in being null or not.
 */
using System.Runtime.CompilerServices;
using System;
using System.Data.SqlClient;
using System.Data.Sql;
using System.EnterpriseServices;
using System.ServiceModel;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

namespace msclr
{
    internal struct _detail_class
    {
        /// <summary>
        /// This takes dummy_struct's readonly empty string, so it is non-null while _safe_false is
        /// null.
        /// </summary>
        public static String _safe_true = dummy_struct.dummy_string;
        public static String _safe_false = null;

        public struct dummy_struct
        {
            static public readonly String dummy_string = "";
        };
    };
};

// Event arguments of the legacy NFe2 proxies' lone completion delegates (their Reference.cs files hold
// only the delegates), shaped as NfeCancelamento2's.

namespace NFeWebService.NFe2 {
    /// <summary>
    /// This is the common base of the five completion types below, each of which only forwards its
    /// four arguments here. The constructor is internal, so only code in this assembly creates
    /// instances.
    /// </summary>
    public abstract class XmlNodeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        /// <summary>
        /// Holds the array produced by the asynchronous call; only element 0 is ever read.
        /// </summary>
        private object[] results;
        internal XmlNodeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public System.Xml.XmlNode Result {
            get {
                // Throws before the array is touched: InvalidOperationException if the call was
                // cancelled, or TargetInvocationException wrapping Error if it failed. Result is
                // therefore readable only after success.
                this.RaiseExceptionIfNecessary();
                // Element 0 must be an XmlNode or null; any other type fails the cast.
                return ((System.Xml.XmlNode)(this.results[0]));
            }
        }
    }
}

namespace NFeWebService.NFe2.DPECConsulta {
    /// <summary>
    /// Adds no member; only the type name, in its own namespace, differs from its siblings.
    /// </summary>
    public class sceConsultaDPECCompletedEventArgs : XmlNodeCompletedEventArgs {
        internal sceConsultaDPECCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}

namespace NFeWebService.NFe2.DPECRecepcao {
    public class sceRecepcaoDPECCompletedEventArgs : XmlNodeCompletedEventArgs {
        internal sceRecepcaoDPECCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}

namespace NFeWebService.NFe2.NfeRecepcao {
    public class nfeRecepcaoLote2CompletedEventArgs : XmlNodeCompletedEventArgs {
        internal nfeRecepcaoLote2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}

namespace NFeWebService.NFe2.NfeRecepcaoEvento {
    public class nfeRecepcaoEventoCompletedEventArgs : XmlNodeCompletedEventArgs {
        internal nfeRecepcaoEventoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}

namespace NFeWebService.NFe2.NfeRetRecepcao {
    public class nfeRetRecepcao2CompletedEventArgs : XmlNodeCompletedEventArgs {
        internal nfeRetRecepcao2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}

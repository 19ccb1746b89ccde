using System.Windows.Forms;

namespace ELDETEC.Windows
{
    /// <summary>
    /// Suspende o desenho de um controle enquanto ele é rearranjado. O user32 não existe sob Mono:
    /// aqui é a suspensão do layout do próprio WinForms.
    /// </summary>
    public static class Win32
    {
        private static Control bloqueado;

        public static void LockWindowUpdate(Control controle)
        {
            bloqueado = controle;
            controle.SuspendLayout();
        }

        public static void UnlockWindowUpdate()
        {
            if (bloqueado != null)
                bloqueado.ResumeLayout(true);
            bloqueado = null;
        }
    }
}

using ELDETEC.Radar.Biz;

namespace ELDETEC.Radar.Usuario.Biz
{
    /// <summary>
    /// Regras dos usuários do Radar; o portal importa o namespace sem usar membros.
    /// </summary>
    public class UsuarioBiz : BaseBiz
    {
    }
}

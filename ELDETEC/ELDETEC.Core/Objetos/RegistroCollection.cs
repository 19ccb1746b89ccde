/*
 * A Collection of Registro that adds no members of its own.
 */
using System.Collections.ObjectModel;

namespace ELDETEC.Objetos
{
    public class RegistroCollection : Collection<Registro>
    {
    }
}

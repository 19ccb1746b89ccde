namespace b
{
/// <summary>Raised when the C++ module fails to load (C++/CLI start-up glue).</summary>
internal class ModuleLoadException : System.Exception
{
    public ModuleLoadException(string message) : base(message) { }
    public ModuleLoadException(string message, System.Exception innerException) : base(message, innerException) { }
}

/// <summary>Raised when handling a module-load failure fails in turn.</summary>
internal class ModuleLoadExceptionHandlerException : ModuleLoadException
{
    public System.Exception NestedException { get; }

    public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException) : base(message, innerException)
    {
        NestedException = nestedException;
    }
}
}

using DryIoc;

namespace QuadaLor.Core.NET.Interfaces
{
    /// <summary>
    /// Declares a module hook that receives the DryIoc container during initialization.
    /// </summary>
    public interface ICoreModule
    {
        void Initialize(IContainer container);
    }
}

// Stand-in for Prism.Ioc and Prism.Modularity (Prism library, not served by the package registry here):
// the module contract that QuadaLor.Core.NET.CoreModule implements, with the registry call it makes.
namespace Prism.Ioc
{
    /// <summary>
    /// Resolves registered services after registration is done.
    /// </summary>
    public interface IContainerProvider
    {
    }

    /// <summary>
    /// Takes the registrations of a module.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
    }
}

namespace Prism.Modularity
{
    using Prism.Ioc;

    /// <summary>
    /// A module that registers its types and is initialized afterwards.
    /// </summary>
    public interface IModule
    {
        void OnInitialized(IContainerProvider containerProvider);

        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}

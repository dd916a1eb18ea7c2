/*
 * Prism module that registers Logger2 as the single shared ILogger in the container; OnInitialized
 * does nothing.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace QuadaLor.Core.NET
{
    public class CoreModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ILogger, Logger2>();
        }
    }
}

// Stand-in for DryIoc's IContainer (DryIoc library, not served by the package registry here).
// The project only names the type (QuadaLor.Core.NET.Interfaces.ICoreModule.Initialize); nothing calls a member.
using System;

namespace DryIoc
{
    /// <summary>
    /// The dependency container handed to a module for its registrations.
    /// </summary>
    public interface IContainer : IDisposable
    {
    }
}

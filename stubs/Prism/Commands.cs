// Stand-in for Prism.Commands (Prism library, not served by the package registry here).
// QuadaLor.Core's IProjectSettingsService imports the namespace and uses none of its members;
// DelegateCommand, the command that runs a given action, lets the import resolve.
using System;

namespace Prism.Commands
{
    public class DelegateCommand
    {
        private readonly Action _executeMethod;

        public DelegateCommand(Action executeMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public void Execute()
        {
            _executeMethod();
        }
    }
}

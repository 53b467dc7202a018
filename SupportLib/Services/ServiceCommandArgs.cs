/*
 * Carries a parsed command and its optional argument to OnCommand handlers; both are set once in
 * the constructor.
 */
namespace SupportLib.Services
{
    using System;
    using System.Runtime.CompilerServices;


    public class ServiceCommandArgs : EventArgs
    {
        public ServiceCommandArgs(InstallerServiceCommand command, string argument)
        {
            Command = command;
            Argument = argument;
        }

        public InstallerServiceCommand Command { get; private set; }
        public string Argument { get; private set; }
    }
}

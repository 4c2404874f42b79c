// Stand-in for the host CAD system's API (namespace Autodesk.AutoCAD.Runtime): the plug-in's
// entry points and command registration, as the plug-in calls them. Not the host itself.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        UsePickSet = 1
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags)
        {
            GlobalName = globalName;
        }

        /// <summary>
        /// The name the command is typed under.
        /// </summary>
        public string GlobalName { get; private set; }
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }
}

// Stand-in for Windows Installer's session API (Microsoft.Deployment.WindowsInstaller): the
// types that the custom actions name beside Session.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum ActionResult
    {
        Success,
        Failure
    }

    public enum InstallMessage
    {
        Error
    }

    public enum InstallRunMode
    {
        Scheduled,
        Rollback,
        Commit
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }

    public class Record
    {
        internal readonly object[] Fields;

        public Record(params object[] fields)
        {
            Fields = fields;
        }
    }
}

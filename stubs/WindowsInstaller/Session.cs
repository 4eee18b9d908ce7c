// Stand-in for Windows Installer's session API (Microsoft.Deployment.WindowsInstaller). The real
// Session calls msi.dll, which only a Windows Installer host has; this one holds the session's
// properties itself and writes its log to standard output.
using System;
using System.Collections.Generic;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class Session
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        private readonly InstallRunMode? mode;

        /// <summary>
        /// A session run in the given mode, or in immediate mode when none is given.
        /// </summary>
        public Session(InstallRunMode? mode = null)
        {
            this.mode = mode;
        }

        /// <summary>
        /// Every property set so far, for the host to read back.
        /// </summary>
        public IReadOnlyDictionary<string, string> Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// A property never set reads as "", as in Windows Installer.
        /// </summary>
        public string this[string property]
        {
            get
            {
                string value;
                return properties.TryGetValue(property, out value) ? value : "";
            }
            set
            {
                properties[property] = value;
            }
        }

        /// <summary>
        /// The CustomActionData property in its KEY=value;KEY2=value2 form. A missing key throws
        /// KeyNotFoundException.
        /// </summary>
        public IDictionary<string, string> CustomActionData
        {
            get
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                foreach (string pair in this["CustomActionData"].Split(';'))
                {
                    int separator = pair.IndexOf('=');
                    if (separator > 0)
                    {
                        data[pair.Substring(0, separator)] = pair.Substring(separator + 1);
                    }
                }
                return data;
            }
        }

        public bool GetMode(InstallRunMode runMode)
        {
            return mode == runMode;
        }

        public void Log(string msg)
        {
            Console.WriteLine(msg);
        }

        public void Message(InstallMessage messageType, Record record)
        {
            Log(messageType + ": " + string.Join(" ", record.Fields));
        }
    }
}

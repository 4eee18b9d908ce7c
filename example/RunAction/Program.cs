using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Deployment.WindowsInstaller;
using Torlatix.Install.FineReader.InstallTools;

namespace RunAction
{
    /// <summary>
    /// Does Windows Installer's part for one custom action: builds a session with the given
    /// properties, calls the action's entry point and prints the result and the properties.
    /// </summary>
    internal static class Program
    {
        private const string Usage = "usage: RunAction <ActionName> [NAME=value ...]";

        private static int Main(string[] args)
        {
            MethodInfo action = args.Length == 0 ? null : typeof(CustomActions).GetMethod(args[0], BindingFlags.Public | BindingFlags.Static);
            if (action == null || action.GetCustomAttribute<CustomActionAttribute>() == null)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            Session session = new Session();
            for (int i = 1; i < args.Length; i++)
            {
                int separator = args[i].IndexOf('=');
                if (separator < 1)
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
                session[args[i].Substring(0, separator)] = args[i].Substring(separator + 1);
            }

            ActionResult result = (ActionResult)action.Invoke(null, new object[] { session });
            Console.WriteLine("Result: " + result);
            foreach (KeyValuePair<string, string> property in session.Properties)
            {
                Console.WriteLine(property.Key + "=" + property.Value);
            }
            return result == ActionResult.Success ? 0 : 1;
        }
    }
}

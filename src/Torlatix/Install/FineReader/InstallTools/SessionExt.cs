/*
 * Session extension helpers shared by the custom actions. Property reads choose between the live
 * property table and CustomActionData according to the run mode. The Get variants log each value,
 * the Silent variants do not, and the Try variants turn a missing property into null. Boolean
 * properties are treated as false only for "", "0" or "no", and written as "Yes" or the empty
 * string.
 */
using System;
using System.Collections.Generic;
using Microsoft.Deployment.WindowsInstaller;

namespace Torlatix.Install.FineReader.InstallTools
{
    static class SessionExt
    {
        public static ActionResult HandleException(this Session session, Exception e)
        {
            // Shows an error record holding the message and stack trace, then hands back Failure
            // for the action to return.
            session.Message(InstallMessage.Error, new Record(e.Message, e.StackTrace));
            return ActionResult.Failure;
        }

        public static void CompleteAction(this Session session)
        {
            Log(session, "Action completed.");
        }

        public static void Log(this Session session, string msg)
        {
            // UtcNow.ToLocalTime is the local time; the prefix is the culture's long time format
            // and carries no date.
            session.Log(DateTime.UtcNow.ToLocalTime().ToLongTimeString() + ": " + msg);
        }

        public static string GetMsiPropertySilent(this Session session, string property)
        {
            // Deferred, rollback and commit actions cannot read session properties, so their
            // values come from CustomActionData instead.
            bool silent = session.GetMode(InstallRunMode.Scheduled) || session.GetMode(InstallRunMode.Rollback) || session.GetMode(InstallRunMode.Commit);
            try
            {
                return silent ? session.CustomActionData[property] : session[property];
            }
            catch(KeyNotFoundException)
            {
                // A missing key is reported as ArgumentException, with the property name as the
                // parameter name.
                throw new ArgumentException("Failed to access property.", property);
            }
        }

        public static string TryGetMsiPropertySilent(this Session session, string property)
        {
            try
            {
                return session.GetMsiPropertySilent(property);
            }
            catch (ArgumentException e)
            {
                Log(session, e.Message);
                return null;
            }
        }

        public static string GetMsiProperty(this Session session, string property)
        {
            string value = session.GetMsiPropertySilent(property);
            // The full value goes into the install log, whatever the property holds.
            session.Log("Property( " + property + " ) : " + value);
            return value;
        }

        public static string TryGetMsiProperty(this Session session, string property)
        {
            try
            {
                return session.GetMsiProperty(property);
            }
            catch (ArgumentException)
            {
                session.Log("Property( " + property + " ) : null");
                return null;
            }

        }

        public static bool GetMsiBoolPropertySilent(this Session session, string property)
        {
            string value = session.GetMsiPropertySilent(property);
            // "", "0" and "no" in any case read as false; anything else is true. "NO" gives false,
            // while "false" and "1" give true.
            return  !value.Equals("") && !value.Equals("0") && !value.ToLower().Equals("no");
        }

        public static bool GetMsiBoolProperty(this Session session, string property)
        {
            string value = session.GetMsiProperty(property);
            return !value.Equals("") && !value.Equals("0") && !value.ToLower().Equals("no");
        }

        public static void SetMsiProperty(this Session session, string property, string value)
        {
            session[property] = value;
        }

        public static void SetMsiProperty(this Session session, string property, int value)
        {
            session.SetMsiProperty(property, "" + value);
        }

        public static void SetMsiBoolProperty(this Session session, string property, bool value)
        {
            // false writes the empty string, which GetMsiBoolProperty later reads back as false.
            session.SetMsiProperty(property, value ? "Yes" : "");
        }
    }
}

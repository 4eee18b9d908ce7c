/*
 * Windows Installer custom actions. Each one receives the Session, reads its inputs from MSI
 * properties through the SessionExt helpers, and returns an ActionResult. The usual shape is to
 * start from Success, run the body inside a try, and route any exception through HandleException,
 * which shows an error and returns Failure before CompleteAction is logged.
 * SetActualProductVersion differs: it logs errors itself and still logs completion. The actions
 * are independent of one another and share no state beyond the session's properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Diagnostics;
using Microsoft.Deployment.WindowsInstaller;
using FineReader.Setup.UI;

namespace Torlatix.Install.FineReader.InstallTools
{
    public class CustomActions
    {

        [CustomAction] 
        public static ActionResult CheckUILanguage(Session session)
        {
            ActionResult result = ActionResult.Success;
            try
            {
                //
                // LANGUAGE CHECK:
                //
                int langId = 0;
                // TryParse leaves langId at 0 when the property is non-numeric or empty, and 0
                // falls through to the throwing default case.
                int.TryParse(session.GetMsiProperty("ProductLanguage"), out langId);
                SessionExt.Log(session, "langId = " + langId);

                int actId = 0;
                // Maps a Windows language id to the value written to the output property. For
                // example, ProductLanguage "1031" gives 2, and "2052" gives 64. The target values
                // are not contiguous.
                switch (langId)
                {
                    case 1033 : //English
                        actId = 0; break;
                    case 1049 : //Russian
                        actId = 1; break;
                    case 1031 : //Germany
                        actId = 2; break;
                    case 1036 : //French
                        actId = 3; break;
                    case 1058 : //Ukrainian
                        actId = 4; break;
                    case 1034 : //Spanish
                        actId = 5; break;
                    case 1040 : //Italian
                        actId = 6; break;
                    case 1043 : //Dutch
                        actId = 7; break;
                    case 1030 : //Danish
                        actId = 8; break;
                    case 1053 : //Swedish
                        actId = 9; break;
                    case 1055 : //Turki
                        actId = 24; break;
                    case 1041 : //Japanese
                        actId = 26; break;
                    case 1066 : //Vietnam
                        actId = 62; break;
                    case 1042 : //Korean
                        actId = 63; break;
                    case 2052 : //Chinese (Simplified)
                        actId = 64; break;
                    case 1028 : //Chinese (Traditional)
                        actId = 65; break;
                    case 1051 : //Slovak
                        actId = 14; break;
                    case 1045 : //Polands
                        actId = 15; break;
                    case 1029 : //Czech
                        actId = 16; break;
                    case 1038 : //Hungarian
                        actId = 17; break;
                    case 1026 : //Bulgarian
                        actId = 23; break;
                    case 1032 : //Greek
                        actId = 22; break;
                    case 1046 : //Portugal
                        actId = 27; break;

                    default:
                        // Every unlisted id lands here, including 0 from a failed parse;
                        // HandleException then turns it into Failure.
                        throw new ArgumentException("The selected interface language '" + langId + "' is not supported in current code page of the operating system.");
                }

                // The int overload writes the decimal string, for example "26".
                session.SetMsiProperty("ABBYYLANGID", actId);
            }
            catch (Exception e)
            {
                return session.HandleException(e);
            }

            session.CompleteAction();
            return result;
        }

        [CustomAction] 
        public static ActionResult CopyFromOpenLicensesToLicenses(Session session)
        {
            ActionResult result = ActionResult.Success;
            try
            {
                session.Log("CopyFromOpenLicensesToLicenses START");

                // Prefers the bundle's source folder and falls back to SOURCEDIR only when the
                // value read is empty.
                string srcDir = session.GetMsiProperty("WIXBUNDLEORIGINALSOURCEFOLDER");
                if (srcDir.IsEmpty())
                {
                    srcDir = session.GetMsiProperty("SOURCEDIR");
                }

                string dstDir = session.GetMsiProperty("LICENSES");
                // The destination is created when missing; CreateDirectory also creates any
                // missing parent folders.
                if (!Directory.Exists(dstDir))
                {
                    session.Log("CopyFromOpenLicensesToLicenses Cannot Access: " + dstDir);
                    Directory.CreateDirectory(dstDir);
                }

                // Plain concatenation, so srcDir must already end in a separator: "D:\Setup\"
                // becomes "D:\Setup\OpenLicenses".
                srcDir = srcDir + "OpenLicenses";
                DirectoryInfo dir = new DirectoryInfo(srcDir);
                bool fileExists = false;
                // Any exception while checking existence is swallowed and leaves fileExists false,
                // so the action only logs and still succeeds.
                try
                {
                    fileExists = dir.Exists;
                }
                catch
                {
                }
                
                if (fileExists)
                {
                    // Copies only the top-level files; subfolders of the source are not copied.
                    FileInfo[] files = dir.GetFiles("*.*");
                    for (int i = 0; i < files.Length; i++)
                    {
                        FileInfo file = files[i];
                        session.Log("CopyFromOpenLicensesToLicenses Copy: " + file.Name);

                        string fullName = Path.Combine(dstDir, file.Name);
                        // Overwriting a read-only destination with CopyTo fails with
                        // UnauthorizedAccessException, so the flag is cleared first.
                        if (File.Exists(fullName))
                        {
                            FileInfo dstFileInfo = new FileInfo(fullName);
                            dstFileInfo.Attributes = dstFileInfo.Attributes & ~FileAttributes.ReadOnly;
                        }
                        file.CopyTo(fullName, true);
                    }
                }
                else
                {
                    session.Log("CopyFromOpenLicensesToLicenses srcDir not found: " + srcDir);
                }
            }
            catch (Exception e)
            {
                return session.HandleException(e);
            }

            session.CompleteAction();
            return result;
        }


        [CustomAction]
        public static ActionResult Run(Session session)
        {
            ActionResult result = ActionResult.Success;
            try
            {
                // RunProc is required; the three optional properties come back null when they are
                // absent.
                string runProc = session.GetMsiProperty("RunProc");
                string runArg = session.TryGetMsiProperty("RunArg");
                string runShowWindow = session.TryGetMsiProperty("RunShow");
                string runWaitForExit = session.TryGetMsiProperty("RunIsNoWait");

                if (runProc.Equals(""))
                {
                    throw new ArgumentException("Empty parameter.", "RunProc");
                }

                bool createNoWindow = true;
                bool waitForExit    = true;
                // The window is shown only for a non-empty RunShow other than SW_HIDE, compared
                // case-insensitively. "SW_SHOW" shows it; "sw_hide", an empty value or a missing
                // property hides it.
                if (runShowWindow != null && !runShowWindow.Equals("") && !runShowWindow.ToUpper().Equals("SW_HIDE"))
                {
                    createNoWindow = false;
                }
                // Despite the property's name, any non-empty value other than "no"
                // (case-insensitive) turns waiting off. "1" does not wait, while "No", an empty
                // value or a missing property waits.
                if (runWaitForExit != null && !runWaitForExit.Equals("") && !runWaitForExit.ToLower().Equals("no"))
                {
                    waitForExit = false;
                }
                SessionExt.Log(session, "createNoWindow = " + createNoWindow);
                SessionExt.Log(session, "waitForExit = " + waitForExit);

                System.Diagnostics.Process prc = new System.Diagnostics.Process();
                prc.StartInfo.FileName = runProc;
                if (runArg != null)
                {
                    prc.StartInfo.Arguments = runArg;
                }
                prc.StartInfo.CreateNoWindow = createNoWindow;
                // CreateNoWindow is ignored under shell execute, so a hidden run starts directly.
                prc.StartInfo.UseShellExecute = !createNoWindow;
                // The child's exit code is never read, so a child that fails still leaves this
                // action at Success.
                prc.Start();

                if (waitForExit)
                {
                    prc.WaitForExit();
                }
                // Dispose only releases the process handle; a process that was not waited for
                // keeps running.
                prc.Dispose();
            }
            catch (Exception e)
            {
                return session.HandleException(e);
            }

            session.CompleteAction();
            return result;
        }

        [CustomAction]
        public static ActionResult RemoveAddFolders(Session session)
        {
            ActionResult result = ActionResult.Success;
            try
            {
                string removeAddFolderList = session.GetMsiProperty("MT_REMOVEADDFOLDERS");
                string removeAddFolderExceptionList = session.TryGetMsiProperty("MT_REMOVEADDFOLDERS_EXCEPTION");

                char delimiter = '|';
                // The emptiness test ignores delimiters and surrounding spaces, so "||" or " | "
                // throws just like an empty property.
                string ReplaceRemoveAddFolderList = removeAddFolderList.Replace(delimiter, ' ').Trim();
                if (ReplaceRemoveAddFolderList.Equals(""))
                {
                    throw new ArgumentException("Empty argument.", "MT_REMOVEADDFOLDERS");
                }

                if (removeAddFolderExceptionList == null)
                {
                    // An empty exclusion makes delTree take its IsEmpty branch, so nothing is
                    // spared.
                    removeAddFolderExceptionList = "";
                }

                // Split string based on delimiter
                string[] words = removeAddFolderList.Split(delimiter);
                // Empty entries survive the split: "C:\A||C:\B" yields "C:\A", "" and "C:\B". The
                // empty entry fails Directory.Exists and is logged as missing.
                for (int i = 0; i < words.Length; i++)
                {
                    SessionExt.Log(session, string.Format("folder: {0} : {1}", i, words[i]));
                }

                bool isLock = false;
                for (int j = 0; j < words.Length; j++)
                {
                    SessionExt.Log(session, "DelTree: " + words[j]);
                    if (Directory.Exists(words[j]))
                    {
                        // A folder whose access control list cannot be read is skipped without any
                        // log entry.
                        if (session.AccessDir(words[j]))
                        {
                            // isLock is overwritten for each folder and only logged; a folder that
                            // could not be fully removed does not change the Success result.
                            isLock = session.delTree(words[j], removeAddFolderExceptionList);
                            SessionExt.Log(session, "RemoveAddFolders_IsLock " + isLock);
                        }
                    }
                    else
                    {
                        SessionExt.Log(session, "Directory " + words[j] + " does not exist.");
                    }
                }
            }
            catch (Exception e)
            {
                return session.HandleException(e);
            }

            session.CompleteAction();
            return result;
        }

        [CustomAction]
        public static ActionResult ZipExtract(Session session)
        {
            ActionResult result = ActionResult.Success;
            try
            {
                string srcPath = session.GetMsiProperty("SrcPath");
                string dstPath = session.GetMsiProperty("DstPath");

                if (srcPath.Equals(""))
                {
                    throw new ArgumentException("Empty argument.", "SrcPath");
                }
                if (dstPath.Equals(""))
                {
                    throw new ArgumentException("Empty argument.", "DstPath");
                }

                // Creates dstPath if needed. Under .NET Framework it throws IOException when a
                // file being extracted already exists there, which ends the action with Failure.
                ZipFile.ExtractToDirectory(srcPath, dstPath);

            }
            catch (Exception e)
            {
                return session.HandleException(e);
            }

            session.CompleteAction();
            return result;
        }

        ///<summary>
        /// Override <Bundle> version with product version which can be changd by user.
        ///</summary>
        [CustomAction]
        public static ActionResult SetActualProductVersion(Session session)
        {
            ActionResult result = ActionResult.Success;
            try
            {
                // The dependency key's default value, read through the empty name below, supplies
                // the product code that completes the uninstall key path.
                const String DependencyKey = @"Installer\Dependencies\{F160000C-0000-9999-9999-074957833700}";
                const String NameProductCodeInDependencies = @"";
                const String NameDspName = @"DisplayName";
                const String RegUninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
                const String NameDisplayVersion = @"DisplayVersion";

                // ClassesRoot in the native view. When the key is absent, nothing is written and
                // the action still returns Success.
                Microsoft.Win32.RegistryKey depKey = RegistryWrap.OpenRegistryKey(RegistryWrap.KeyLocation.ClassesRoot, DependencyKey);
                if (depKey != null)
                {
                    // Read from
                    object pcode = depKey.GetValue(NameProductCodeInDependencies);
                    SessionExt.Log(session, String.Format("SetActualProductVersion: {0}", pcode));
                    object dspName = depKey.GetValue(NameDspName);
                    SessionExt.Log(session, String.Format("SetActualProductVersion: {0}", dspName));

                    // write version here
                    String ProductCode = session.GetMsiProperty("ProductCode");
                    String versionStr = session.GetMsiProperty("ProductVersion");

                    // The uninstall key is opened writable in the 32-bit view at RegUninstall
                    // followed by the product code, for example
                    // "SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{X}".
                    Microsoft.Win32.RegistryKey regUninstall = RegistryWrap.OpenRegistryKey86(RegistryWrap.KeyLocation.LocalMachine, RegUninstall + pcode, true);
                    if (regUninstall != null)
                    {
                        // Stores ProductVersion as the string DisplayVersion, replacing any
                        // earlier value.
                        regUninstall.SetValue(NameDisplayVersion, versionStr);                    
                        SessionExt.Log(session, "SetActualProductVersion set version: " + versionStr);
                        regUninstall.Close();
                    }
                    else
                    {
                        SessionExt.Log(session, "SetActualProductVersion ERROR cannot open regUninstall");
                    }

                    depKey.Flush();
                    depKey.Close();
                }
            }
            catch (UnauthorizedAccessException e)
            {
                // Both catch blocks log and return Failure without the error dialog
                // HandleException would show, and completion is still logged afterwards.
                SessionExt.Log(session, "SetActualProductVersion Access Error: " + e.Message);
                result = ActionResult.Failure;
            }
            catch (Exception e)
            {
                SessionExt.Log(session, "SetActualProductVersion error: " + e.Message);
                result = ActionResult.Failure;
            }

            session.CompleteAction();
            return result;
        }
    }
}

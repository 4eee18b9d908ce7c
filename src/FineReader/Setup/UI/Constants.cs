/*
 * Shared setup constants: MSI property names accepted on the command line, feature and package
 * identifiers, registry key and value names, and log message text. The three package predicates
 * chain into one another, so each reduces to the same ordinal comparison with Packages.Main. A
 * package id that passes one of them therefore passes all three.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

using FineReader.Setup.UI;
//////////////////////////////////////////////////////////////////////////////
///
/// Description: Useful routines for priginal bootsrapper application commands
/// 
//////////////////////////////////////////////////////////////////////////////

namespace FineReader.Setup.UI
{
    internal static class Constants
    {
        /// <summary>
        /// Holds the same property name as CmdParam.InstallDir, so the two can be used
        /// interchangeably.
        /// </summary>
        internal const string PrimaryFolderId = "INSTALLDIR";

        /// <summary>
        /// Composite format with three placeholders: property name, current value, new value. For
        /// example, arguments "INSTALLDIR", "C:\A", "D:\B" produce "PROPERTY CHANGE: INSTALLDIR.
        /// Its current value is 'C:\A'. Its new value: 'D:\B'."
        /// </summary>
        internal const string ChangePropertyLog = "PROPERTY CHANGE: {0}. Its current value is '{1}'. Its new value: '{2}'.";

        internal const string InvalidCommandLineErrorLog = "Invalid command line.";

        internal static bool IsMainPackage(string packageId)
        {
            // Ordinal, case-sensitive comparison, so a lower-case variant of Packages.Main does
            // not match. A null packageId throws NullReferenceException rather than returning
            // false.
            return packageId.Equals(Packages.Main);
        }
        internal static bool IsTorlatixPackage(string packageId)
        {
            // Delegates to IsMainPackage, so it accepts exactly the same single id.
            return IsMainPackage(packageId);
        }
        internal static bool IsConfigurablePackage(string packageId)
        {
            // Ends in IsMainPackage through IsTorlatixPackage, so only Packages.Main counts as
            // configurable.
            return IsTorlatixPackage(packageId);
        }

        internal static class CmdParam
        {
            internal const string InstallDir = "INSTALLDIR";
            internal const string ShctDesktop = "SHCTDESKTOP";
            internal const string Explorer = "EXPLORER_INTEGRATION";
            internal const string MsOffice = "MSOFFICE_INTEGRATION";
            internal const string HotFolder = "HF";
            internal const string SSR = "SSR";
            internal const string SSRopt = "SSR_AUTORUN";
            internal const string MarketingTipsAllowed = "MARKETING_TIPS_ALLOWED";
            internal const string StatisticsAllowed = "STATISTICS_ALLOWED";
            internal const string Comparator = "COMPARATOR";
            internal const string Updates = "CHECK_UPDATES";
            internal const string UpdatesNoPrompt = "INSTALL_UPDATES";
            internal const string DontAskAboutDefault = "DONT_ASK_ABOUT_DEFAULT";
            internal const string EulaAccepted = "EULA_ACCEPTED";
            internal const string SN = "SN";
            internal const string LaunchFromSetup = "LAUNCH_FROM_SETUP";

            internal const string CheckOurAppsOnStart = "CheckOurAppsOnStart";
            internal const string DebugSkipOSBitnessCheck = "DebugSkipOSBitnessCheck";
            internal const string DebugSlidesMode = "DebugSlidesMode";
        }

        internal static class Features
        {
            internal const string Explorer = "MSExplorer";
            internal const string MSOffice = "MSOffice";
            internal const string Ocr = "FineReaderOCR";
            internal const string HotFolder = "HotFolder";
            internal const string SSR = "SSR";
            internal const string Comparator = "Comparator";
        }

        internal static class Packages
        {
            internal const string NetFxRedist = "NetFx472Redist";
            /// <summary>
            /// Unlike NetFxRedist, the two runtime redistributable ids carry the executable file
            /// name, including its extension.
            /// </summary>
            internal const string VcRedistx64 = "vc_redist.x64.exe";
            internal const string VcRedistx32 = "vc_redist.x86.exe";

            public const string Main = "FineReader";
        }

        internal static class Registry
        {
            /// <summary>
            /// A relative path with no hive of its own; the caller picks the hive and the registry
            /// view when opening it.
            /// </summary>
            internal const string KeyFineReader = @"SOFTWARE\TORLATIX\FineReader\16";

            internal const string ValueInterfaceLanguage = "InterfaceLanguage";
            internal const string ValueSetupUiDebugMode = "SetupUiDebugMode";
            internal const string KeyInstallDir = "InstallDir";
        }
    }
}

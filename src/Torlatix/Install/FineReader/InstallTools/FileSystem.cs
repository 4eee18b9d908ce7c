/*
 * Directory helpers written as Session extensions so they can log. AccessDir probes whether a
 * folder's access control list can be read. delTree deletes a tree depth-first, sparing one
 * excluded subtree and recording failures in a returned flag instead of throwing them.
 * RemoveAddFolders calls AccessDir before delTree for each folder.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Deployment.WindowsInstaller;

//////////////////////////////////////////////////////////////////////////////
///
/// Description: FileSystem operations
/// 
//////////////////////////////////////////////////////////////////////////////
namespace Torlatix.Install.FineReader.InstallTools
{
    static class FileSystem
    {
        /// <summary>
        /// Only UnauthorizedAccessException maps to false; other errors, such as a missing
        /// directory, propagate to the caller.
        /// </summary>
        public static bool AccessDir(this Session session, String dir)
        {
            try
            {
                Directory.GetAccessControl(dir);
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }

            return true;
        }
    
        /// <summary>
        /// Returns true when anything could not be deleted. Children are handled first, then files,
        /// then the folder itself, because Directory.Delete without recursion requires an empty
        /// folder.
        /// </summary>
        public static bool delTree(this Session session, string dir, string excludeSubFolder)
        {
            // The check is an exact, case-sensitive match against the excluded path. The excluded
            // root itself returns false, so no lock is reported for it even though it remains on
            // disk.
            if (dir.Equals(excludeSubFolder))
            {
                return false;
            }

            string[] files = Directory.GetFiles(dir);
            string[] dirs = Directory.GetDirectories(dir);
            bool IsLock = false;
            // Normalises to exactly one trailing separator: "C:\A\B" and "C:\A\B\" both become
            // "C:\A\B\".
            string excludePrefix = excludeSubFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            for (int i = 0; i < dirs.Length; i++)
            {
                // Path prefix match on whole folder names, so an exclusion of "C:\A\B" spares
                // "C:\A\B" but not the sibling "C:\A\Bin". Excluded subtrees stay in place, so the
                // parent's Delete below then fails and reports a lock.
                if (excludeSubFolder.IsEmpty() || (!excludeSubFolder.IsEmpty() && !(dirs[i] + Path.DirectorySeparatorChar).StartsWith(excludePrefix)))
                {
                    try
                    {
                        // The recursive call comes before "|| IsLock" so it always runs;
                        // short-circuiting would otherwise skip it once IsLock is already true.
                        IsLock = session.delTree(dirs[i], excludeSubFolder) || IsLock;
                    }
                    catch (Exception e)
                    {
                        SessionExt.Log(session, "Cannot remove: " + dirs[i] + ". " + e.Message);
                        IsLock = true;
                    }
                }
            }

            for (int i = 0; i < files.Length; i++)
            {
                try
                {
                    // Read-only or in-use files throw and are recorded as a lock, and deletion
                    // continues with the next file.
                    File.Delete(files[i]);
                }
                catch (Exception e)
                {
                    SessionExt.Log(session, "Cannot remove: " + files[i] + ". " + e.Message);
                    IsLock = true;
                }
            }
            
            SessionExt.Log(session, "delDir: " + dir);
            try
            {
                Directory.Delete(dir);
            }
            catch (Exception e)
            {
                SessionExt.Log(session, "delDir ERROR: " + e.Message);
                IsLock = true;
            }
            return IsLock;
        }
    }
}

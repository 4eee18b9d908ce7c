/*
 * Adds IsEmpty, true only for the exact empty string; throws on null.
 */
using System;

namespace Torlatix.Install.FineReader.InstallTools
{
    static class StringExt
    {
        public static bool IsEmpty(this string s)
        {
            return s.Equals("");
        }
    }
}

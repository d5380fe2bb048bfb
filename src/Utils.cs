/*
 * Tells whether a file can be opened for reading with sharing denied; any failure, a missing or
 * locked file included, gives false.
 */
using System;
using System.IO;
namespace DranoRel
{
    public static class Utils
    {
        public static bool IsFileReady(string NomeFile)
        {
            try
            {
                using (FileStream stream = System.IO.File.Open(NomeFile, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

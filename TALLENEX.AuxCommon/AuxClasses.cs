using System;

namespace TALLENEX.AuxCommon
{
    #region Events
    public class ProgressEventArgs : System.EventArgs
    {
        public int Steps;
        public int TotalNoOfSteps;
        public string ActionDescription;
        public string StdOut;
        public string StdError;
        public bool IsComplete = false;
        public bool ErrorCode = false;
    }

    public delegate void ProgressEventHandler(object sender, ProgressEventArgs args);
    #endregion
    #region various functions
    public class Func
    {
        public SplitFNameAndPath SplitFilePath (string fileNameAndPath)
        {
            // Splits at the last backslash or slash, so a path without either throws, and a file
            // name without a dot throws at the second split. For "C:\dir\a.b.txt" this gives Path
            // "C:\dir", FullName "a.b.txt", NameRoot "a.b" and Extension "txt".
            int pos1 = fileNameAndPath.LastIndexOfAny(new char[] { '\\', '/' });
            string path = fileNameAndPath.Substring(0, pos1);
            string fullName = fileNameAndPath.Substring(pos1 + 1);
            int pos2 = fullName.LastIndexOf(".");
            string nameRoot = fullName.Substring(0,pos2);
             return new SplitFNameAndPath { Path = path, FullName = fullName, NameRoot = nameRoot, Extension = fullName.Substring(pos2 + 1) };

        }
        /// <summary>
        /// Index is zero-based and null entries count as non-empty. For {"", "a", "", "b"} and
        /// index 1 this returns "b". Too few entries return "".
        /// </summary>
        public string ReturnNthNonVoidString (string[] stringArray, int index)
        {
         int n = -1; string returnVal = "";
         for (int i = 0; i < stringArray.Length; i++)
             {
                 if (stringArray[i] != "")
                 n ++;
                 if (n == index ) { returnVal = stringArray[i]; break;}
             }
         return returnVal;
        }
    }
    public struct SplitFNameAndPath
    {
        public string Path;
        public string FullName;
        public string NameRoot;
        public string Extension;
    }
    #endregion

}

namespace IXVEVO.Utt.QcConnection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using IXVEVO.Utt.ConnectionService;

    /// <summary>
    /// A helper class for ALM paths calculations
    /// </summary>
    public static class AlmPathUtils
    {
        #region Private Fields
  
        public const string AlmPathPrefix = "[QC-TEST]";

        public const string ComponentsFolder = @"Components\";

        public const string TemplatesFolder = @"Templates\";

        public const string AlmResourcePrefix = "[QC-RESOURCE]";

        public const string AlmAttachmentPrefix = "[QC-ATTACH]";

        public const string UnattachedFolder = "[unattached]";

        private static readonly char[] _illegalTestCharacters = { '\\', '/', ':', '"', '?', '\'', '<', '>', '|', '*', '%', '$', '#', '-', '{', '}', '(', ')', '+', '=', '`', '~', '@', '^', '[', ']', ';', ',', '.', '&' };
        private static readonly char[] _illegalFolderCharacters = { '\\', '^', '*' };
        private static readonly string _illegalTestCharactersString = BuildUserFriendlyString(_illegalTestCharacters);
        private static readonly string _illegalFolderCharactersString = BuildUserFriendlyString(_illegalFolderCharacters);

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Builds a space-separated string out of chars - e.g. for {'a','b','c'} will return "a b c".
        /// </summary>
        /// <param name="charArray">array that contains the characters</param>
        /// <returns>A string representation of the array.</returns>
        public static string BuildUserFriendlyString(char[] charArray)
        {
            if (charArray == null)
            {
                return string.Empty;
            }
            int count = charArray.Length;

            if (count <= 1)
            {
                return new string(charArray);
            }

            var result = new StringBuilder(count + count);

            for (int i = 0; i < count;i++)
            {
                result.Append(charArray[i]);
                result.Append(' ');
            }

            //removes unneeded last character (' ')
            if (count != 0)
            {
                result.Remove(result.Length - 1,1);
            }

            return result.ToString();
        }

        /// <summary>
        /// Gets a string representation of all illegal characters for ALM test names
        /// </summary>
        public static string IllegalTestCharactersString
        {
            get
            {
                return _illegalTestCharactersString;
            }
        }

        /// <summary>
        /// Gets a string representation of all illegal characters for ALM folders
        /// </summary>
        public static string IllegalFolderCharactersString
        {
            get
            {
                return _illegalFolderCharactersString;
            }
        }

        /// <summary>
        /// Checks the validity of ALM test naming
        /// </summary>
        public static bool IsValidAlmTestName(string testName)
        {
            if (string.IsNullOrWhiteSpace(testName))
            {
                return false;
            }

            return testName.IndexOfAny(_illegalTestCharacters) < 0;
        }

        /// <summary>
        /// Checks the validity of ALM folder naming
        /// </summary>
        public static bool IsValidAlmFolderName(string folderName)
        {
            if (string.IsNullOrWhiteSpace(folderName))
            {
                return false;
            }

            return folderName.IndexOfAny(_illegalFolderCharacters) < 0;
        }

        /// <summary>
        /// Checks that the given path is of a valid ALM test, BC or resource
        /// A correct path string should be of the form: 
        /// [QC-TEST]path-test-start;;path-test-end
        /// or 
        /// [QC-RESOURCE]path-test-start;;path-test-start\path-test-end
        /// </summary>
        /// <param name="path">the path to check</param>
        /// <returns>true if the path is ALM compliant</returns>
        public static bool IsValidAlmPath(string path)
        {
            // Check if the path uses test virtual-path format
            return IsValidAlmTestPath(path) || IsValidAlmBCPath(path) || IsValidAlmResourcePath(path) || IsValidAlmAttachmentPath(path);
        }

        private static bool IsValidAlmResourcePath(string path)
        {
            // Check if the path uses test resource format
            return IsAlmResourcePath(path);
        }

        private static bool IsValidAlmAttachmentPath(string path)
        {
            // Check if the path uses attachment  format
            return IsAlmAttachmentPath(path);
        }

        /// <summary>
        /// Checks if the path is of an Attachment type. This method doesn't check path validity.
        /// </summary>
        /// <param name="path">The path to check</param>
        /// <returns>True if it is, false otherwise</returns>
        public static bool IsAlmAttachmentPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            return path.StartsWith(AlmAttachmentPrefix);
        }

        private static bool IsValidAlmBCPath(string path)
        {
            if(!IsBCPath(path))
            {
                return false;
            }

            return IsValidAlmName(path);
        }

        private static bool IsValidAlmName(string path)
        {
            string testName;
            string testFolder;

            if (!ParseVPath(path, out testName, out testFolder))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(testName))
            {
                return false;
            }

            return IsValidAlmTestName(testName);
        }

        /// <summary>
        /// Checks if path is of a valid and trivial ALM test
        /// </summary>
        /// <param name="path">The path to check</param>
        /// <returns>True if it is valid, false otherwise</returns>
        public static bool IsValidAlmTestPath(string path)
        {
            if (!IsAlmTestPath(path))
            {
                return false;
            }

            return IsValidAlmName(path);
        }

        /// <summary>
        /// Checks if the path is of a test type.  This method doesn't check path validity.
        /// </summary>
        /// <param name="path">The path to check</param>
        /// <returns>True if it is, false otherwise</returns>
        public static bool IsAlmTestPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            return path.StartsWith(AlmPathPrefix) && !path.Contains(ComponentsFolder);
        }

        /// <summary>
        /// Checks if path is of a valid and trivial ALM test BC
        /// </summary>
        /// <param name="path">The path to check</param>
        /// <returns>True if it is valid, false otherwise</returns>
        public static bool IsBCPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            return path.StartsWith(AlmPathPrefix) && (path.Contains(ComponentsFolder) || path.Contains(TemplatesFolder));
        }

        /// <summary>
        /// Checks if path is of a valid and trivial ALM test resource
        /// </summary>
        /// <param name="path">The path to check</param>
        /// <returns>True if it is valid, false otherwise</returns>
        public static bool IsAlmResourcePath(string path)
        {
          
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            bool res = path.StartsWith(AlmResourcePrefix);
            if (!res)
            {
                // we check in-sensitive QC 9
                QcConnection qcCon = UttConnectionService.Instance.Connection as QcConnection;
                if (qcCon == null || !qcCon.Connected)
                {
                    return false;
                }

                int majorVersion = qcCon.QcVersion.Major;
                if (majorVersion < 11)
                {
                    res = path.StartsWith(AlmPathPrefix);
                }
            }

            return res;


        }

        /// <summary>
        /// Converts an ALM V path to one suitable for testlab display
        /// </summary>
        /// <param name="vPath">The path returned by qc VC API</param>
        /// <returns>The same path in test-lab UI format</returns>
        public static string VPathToAlmUIPath(string vPath)
        {
            string[] parts = vPath.Split(new[] { ";;" }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Count() < 2)
            {
                return string.Empty;
            }

            return parts[1];
        }

        /// <summary>
        /// Splits an ALM-compliant virtual path into an entity name and entity location
        /// </summary>
        /// <param name="vPath">ALM virtual path</param>
        /// <param name="testName">out parameter - entity name</param>
        /// <param name="testFolder">out parameter - entity location</param>
        /// <returns>true iff input is ALM compliant</returns>
        public static bool ParseVPath(string vPath, out string testName, out string testFolder)
        {
            testName = string.Empty;
            testFolder = string.Empty;
            string[] parts = vPath.Split(new[] { ";;" }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                return false;
            }

            string path = parts[1];
            int idx = path.LastIndexOf('\\');
            if (idx < 1)
            {
                return false;
            }

            testFolder = path.Substring(0, idx);

            if (idx < path.Length - 1)
            {
                testName = path.Substring(idx + 1);
            }

            return true;
        }

        /// <summary>
        /// Creates a virtual path in ALM-compliant format
        /// </summary>
        /// <param name="folderPath">The path that contains the wanted test</param>
        /// <param name="testName">The name of the test we want to crate a path for</param>
        /// <returns>An ALM-compliant path</returns>
        public static string BuildVirtualTestPath(string folderPath, string testName)
        {
            if (string.IsNullOrWhiteSpace(testName))
            {
                throw new ArgumentException("Parameter 'testName' is either null or a white space string.", "testName");
            }

            if (string.IsNullOrWhiteSpace(folderPath))
            {
                folderPath = UnattachedFolder;
            }

            return String.Format("{0};;{1}\\{2};;",AlmPathPrefix, folderPath, testName);
        }

        #endregion Public Methods
    }
}

using System;
using Mercury.TD.Client.Ota.QC9;

namespace IXVEVO.Utt.QcConnection
{
    public static partial class AlmUtils
    {
        /// <summary>
        /// Finds the test of that name in exactly that subject folder. The subject filter also
        /// matches subfolders, so each result's folder is compared. Returns -1 when there is none.
        /// </summary>
        private static int GetTestId(ITDConnection4 tdConnection, string subjectPath, string testName, ref ITest testItself)
        {
            var testFilter = (ITDFilter)tdConnection.TestFactory.Filter;
            testFilter[TestName] = "\"" + testName + "\"";
            testFilter[TestSubject] = "^" + subjectPath + "^";

            var testsList = tdConnection.TestFactory.NewList("[force_refresh]" + testFilter.Text);
            for (var i = 1; i <= testsList.Count; i++)
            {
                var test = testsList[i] as ITest;
                if (test != null && GetBaseFieldFolder(test, tdConnection) == subjectPath)
                {
                    testItself = test;
                    return (int)test.ID;
                }
            }

            return -1;
        }

        /// <summary>
        /// The last part of an ALM path, which separates its parts with '\' on every platform.
        /// </summary>
        private static string GetAlmFileName(string path)
        {
            return path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        }

        /// <summary>
        /// An ALM path without its last part, or an empty string when it has one part only.
        /// </summary>
        private static string GetAlmDirectoryName(string path)
        {
            return path.Substring(0, Math.Max(0, path.LastIndexOfAny(new[] { '\\', '/' })));
        }
    }
}

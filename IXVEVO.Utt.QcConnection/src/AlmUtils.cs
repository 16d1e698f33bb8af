/*
 * Resolves ALM virtual paths and test IDs to OTA objects: tests, business components, resources
 * and attachments. GetItemFromVPath classifies a path with AlmPathUtils and hands it to one
 * private resolver per kind. Each resolver fills a factory filter, lists the matches and narrows
 * them, usually returning null when nothing fits. Overloads without a connection argument take it
 * from the UttConnectionService singleton and give up when it is not a QcConnection; some also
 * require Connected. OTA lists are 1-based, so every indexer and counting loop here starts at 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using IXVEVO.Utt.Core;
using LogFactory = IXVEVO.Utt.Log.LogFactory;
using Mercury.TD.Client.Ota.QC9;

namespace IXVEVO.Utt.QcConnection
{
    public static partial class AlmUtils
    {
        #region consts

        /// <summary>
        /// Field names used as OTA filter keys: the cross-reference pair narrows attachment
        /// lookups, the test pair narrows test lookups, and TS_SUBJECT also reads a test's subject
        /// node.
        /// </summary>
        private const string CrossRefReference = "CR_REFERENCE";
        private const string CrossRefRefType = "CR_REF_TYPE";
        private const string TestName = "TS_NAME";
        private const string TestSubject = "TS_SUBJECT";

        #endregion
        /// <summary>
        /// Path kinds are tested in a fixed order (component, test, resource, attachment), and the
        /// first predicate that matches wins. Null means no kind matched. The attachment branch
        /// casts to ITDConnection4, which throws InvalidCastException if the connection does not
        /// implement it.
        /// </summary>
        public static IBaseField GetItemFromVPath(ITDConnection tdConnection, string vPath)
        {
            if (AlmPathUtils.IsBCPath(vPath))
                return GetComponentFromVPath(tdConnection, vPath);
            
            if (AlmPathUtils.IsAlmTestPath(vPath))
                return GetTestFromVPath(tdConnection, vPath);
            
            if (AlmPathUtils.IsAlmResourcePath(vPath))
                return GetResourceFromVPath(tdConnection, vPath);
            
            if (AlmPathUtils.IsAlmAttachmentPath(vPath))
                return GetAttachmentFromVPath((ITDConnection4)tdConnection, vPath);
            
            return null;
        }

        /// <summary>
        /// Existence simply means the lookup returned an item. Exceptions thrown by a resolver,
        /// such as GetAttachment's ArgumentException, propagate instead of turning into false.
        /// </summary>
        public static bool IsAlmItemExists(ITDConnection tdConnection, string vPath)
        {
            return (GetItemFromVPath(tdConnection, vPath) != null);
        }

        /// <summary>
        /// Yields false without any lookup when the singleton connection is missing, is not a
        /// QcConnection, or is not connected.
        /// </summary>
        public static bool IsAlmItemExists(string vPath)
        {
            bool itemExists = false;
            var conn = ConnectionService.UttConnectionService.Instance.Connection as QcConnection;
            if ((conn != null) && (conn.Connected))
                itemExists = IsAlmItemExists(conn.TDConnection, vPath);
            return itemExists;
        }

        /// <summary>
        /// Unlike IsAlmItemExists, this overload does not check Connected. It returns null only
        /// when there is no QcConnection or its TDConnection is null.
        /// </summary>
        public static IBaseField GetItemFromVPath(string vPath)
        {
            var conn = ConnectionService.UttConnectionService.Instance.Connection as QcConnection;
            if (conn == null)
                return null;

            ITDConnection4 tdConnection4 = conn.TDConnection;
            if (tdConnection4 == null)
                return null;

            return GetItemFromVPath(tdConnection4, vPath);
            
        }

        #region Test Get Methods

        /// <summary>
        /// Null when not connected. Otherwise the ID overload throws ApplicationException for a
        /// negative ID or a failed query, and returns null unless exactly one test matches.
        /// </summary>
        public static ITest GetTest(int testId)
        {
            ITDConnection4 tdConnection4 = GetTdConnection();
            if (tdConnection4 == null)
                return null;

            return GetTest(tdConnection4, testId);
        }

        /// <summary>
        /// Combines the test's subject folder path with its name through
        /// AlmPathUtils.BuildVirtualTestPath. Returns null when there is no connection or no such
        /// test.
        /// </summary>
        public static string GetTestVirtualPath(int testId)
        {
            ITDConnection4 tdConnection4 = GetTdConnection();
            if (tdConnection4 == null)
                return null;

            ITest test = GetTest(tdConnection4, testId);
            if (test == null)
                return null;

            string path = GetBaseFieldFolder(test, tdConnection4);
            return AlmPathUtils.BuildVirtualTestPath(path, test.Name);
            
        }

        /// <summary>
        /// Shared accessor used by the ID-based methods: null unless the singleton connection is a
        /// connected QcConnection.
        /// </summary>
        public static ITDConnection4 GetTdConnection()
        {
            var qcConn = ConnectionService.UttConnectionService.Instance.Connection as QcConnection;
            if ((qcConn == null) || (!qcConn.Connected))
                return null;
            return qcConn.TDConnection;
        }

        #endregion

        #region Private Get methods
        /// <summary>
        /// Splits the path into folder and name, resolves the folder by its path, then filters that
        /// folder's components by folder ID, quoted name and a non-obsolete flag. Only a unique
        /// match is returned; zero or several matches give null.
        /// </summary>
        private static IComponent GetComponentFromVPath(ITDConnection tdConnection, string vPath)
        {
            IComponent component = null;
            string componentFolderPath, componentName;
            AlmPathUtils.ParseVPath(vPath, out componentName, out componentFolderPath);
            
            if (tdConnection == null)
                return null;

            var cmpFolderFactory = tdConnection.ComponentFolderFactory as IComponentFolderFactory;
            if(cmpFolderFactory != null)
            {
                var componentFolder = cmpFolderFactory.FolderByPath(componentFolderPath) as IComponentFolder;
                if (componentFolder == null)
                    return null;

                var cmpFactory = componentFolder.ComponentFactory as IComponentFactory;
                if (cmpFactory != null)
                {
                    var cmpFilter = cmpFactory.Filter as ITDFilter;
                    if (cmpFilter != null)
                    {
                        cmpFilter["CO_FOLDER_ID"] =  componentFolder.ID.ToString();
                        // For example, Login Step becomes "Login Step" with literal double quotes
                        // around it.
                        cmpFilter["CO_NAME"] = string.Format("{0}{1}{0}", "\"", componentName);
                        cmpFilter["CO_IS_OBSOLETE"] = "N";

                        var components = cmpFactory.NewList(cmpFilter.Text);
                        // The list is 1-based, so index 1 holds the single match.
                        if ((components != null) && (components.Count == 1))
                            component = components[1] as IComponent;
                    }
                }
            }
            
            return component;
        }

        /// <summary>
        /// Text after the last backslash is the file name with trailing ';' removed. The last ";;"
        /// segment before it is the entity path. Example: "A;;Subject\T1\file.txt;" gives path
        /// "A;;Subject\T1", which splits to ["A","Subject\T1"]; the entity is "Subject\T1" and the
        /// file is "file.txt". A backslash only at index 0, or none at all, gives null.
        /// </summary>
        private static IAttachment GetAttachmentFromVPath(ITDConnection4 tdConnection, string vPath)
        {            
            var lastIndPos = vPath.LastIndexOf('\\');
            if(lastIndPos > 0)
            {
                var fileName = vPath.Substring(lastIndPos + 1);
                var fileNameTrimmed = string.Empty;
                var entityPath = string.Empty;
                var path = vPath.Substring(0, lastIndPos);
                fileNameTrimmed = fileName.TrimEnd(';');

                var virtualPathsArr = path.Split(new []{ ";;" }, StringSplitOptions.RemoveEmptyEntries);
                entityPath = virtualPathsArr[virtualPathsArr.Length - 1];
                return GetAttachment(tdConnection, entityPath, fileNameTrimmed);
            }
            return null;
        }

        /// <summary>
        /// Empty arguments throw ArgumentException. The folder's attachment factory is tried first,
        /// and a COMException there counts as no folder. After that it falls back to the test at
        /// the same path, which throws ApplicationException if no test exists. The server filter is
        /// only a wildcard narrowing; each candidate is then compared by exact, case-insensitive
        /// name, and the first match is returned.
        /// </summary>
        private static IAttachment GetAttachment(
            ITDConnection4 tdConnection, string folderPath, string attachName)
        {
            if ((string.IsNullOrEmpty(folderPath)) || (string.IsNullOrEmpty(attachName)))
            {
                LogFactory.LogUtt.Debug("GetAttachment wrong input arguments. folderPath=" + folderPath +
                    ", attachName=" + attachName + " returning -1.");
                throw new ArgumentException();
            }

            LogFactory.LogUtt.Debug("Looking for attachment=" + attachName + " in Folder");
            IAttachmentFactory attachFactory;
            try
            {
                attachFactory = GetAttachmentFactoryFromEntityFolder(tdConnection, folderPath);
            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                attachFactory = null;
            }
            if (attachFactory == null)
            {
                LogFactory.LogUtt.Debug("Looking for attachment=" + attachName + " in Entity");
                attachFactory = GetAttachmentFactoryFromEntity(tdConnection, folderPath);
            }

            IDictionary<string, string> filterParams = new Dictionary<string, string>();
            // For example, "log.txt" becomes '*log.txt*', so stored references containing extra
            // text around the name still come back.
            filterParams.Add(CrossRefReference, string.Concat("'*", attachName, "*'"));
            filterParams.Add(CrossRefRefType, "'File'");


            var listItems = GetListFromFactory(attachFactory, filterParams);

            var attachCount = listItems.Count;
            for (var i = 1; i <= attachCount; i++)
            {
                var attach = listItems[i] as IAttachment;
                if (attach != null)
                {
                    // The stored name is passed through GetAlmFileName before comparing, so only
                    // the reduced name must equal attachName.
                    string name = GetAlmFileName(attach.get_Name(1));
                    if (string.Compare(attachName, name, true) == 0)
                    {
                        LogFactory.LogUtt.Debug("Attachment found returning attachment with ID=" + (int)attach.ID);
                        return attach;
                    }
                }
            }

            LogFactory.LogUtt.Debug("Attachment was not found. returning null");
            return null;
        }

        /// <summary>
        /// Looks the path up in the tree manager. Returns that node's attachment factory, or null
        /// when the node is not an ISubjectNode2.
        /// </summary>
        private static IAttachmentFactory GetAttachmentFactoryFromEntityFolder(ITDConnection4 tdConnection, string path)
        {
            LogFactory.LogUtt.Debug("Entering TestTools GetAttachmentsFactoryFromEntityFolder with path=" + path);

            var treeManager = tdConnection.TreeManager;
            var subjectNode = treeManager.get_NodeByPath(path) as ISubjectNode2;
            if (subjectNode != null)
                return subjectNode.Attachments as IAttachmentFactory;
            return null;
        }

        /// <summary>
        /// Treats the path as a test path. GetTest throws when no test is found, so this fallback
        /// does not return null for an unknown path.
        /// </summary>
        private static IAttachmentFactory GetAttachmentFactoryFromEntity(ITDConnection4 tdConnection, string path)
        {
            LogFactory.LogUtt.Debug("Entering TestTools GetAttachmentsFactoryFromEntity with path=" + path);

            var test = GetTest(tdConnection, path);
            return (IAttachmentFactory)test.Attachments;
        }

        /// <summary>
        /// Sets each key/value pair on the factory's filter and lists what that filter matches. A
        /// null factory throws ArgumentNullException.
        /// </summary>
        private static IList GetListFromFactory(IBaseFactory factory, IEnumerable<KeyValuePair<string, string>> fieldsValues)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");

            var filter = (ITDFilter)factory.Filter;
            foreach (var pair in fieldsValues)
            {
                var val = pair.Value;
                LogFactory.LogUtt.Debug("about to set filter. field = " + pair.Key + ", val = " + val);
                filter.set_Filter(pair.Key, val);
            }

            return filter.NewList();
        }
        
        /// <summary>
        /// Resolves the ID through GetTestId, which may also return the test object itself through
        /// the ref argument. Only if it does not is a second query by ID made. Any failure is
        /// rethrown as ApplicationException naming the path.
        /// </summary>
        private static ITest GetTest(ITDConnection4 tdConnection, string folderPath)
        {
            LogFactory.LogUtt.Debug("Entering GetTest by subject path. path = " + folderPath);
            try
            {
                ITest test = null;
                int testId = GetTestId(tdConnection, folderPath, ref test);

                LogFactory.LogUtt.Debug("Retrieved test with ID=" + testId);
                if (test == null)
                    test = GetTest(tdConnection, testId);
                return test;
            }
            catch (Exception e)
            {
                LogFactory.LogUtt.Warn("Could not get test by folderPath = " + folderPath, e);
                throw new ApplicationException("Entity not found for path = " + folderPath, e);
            }
        }

        /// <summary>
        /// A negative ID throws ArgumentException before the try block, so it is not wrapped. Query
        /// errors are wrapped in ApplicationException. The result is null unless exactly one test
        /// has the ID.
        /// </summary>
        private static ITest GetTest(ITDConnection4 tdConnection, int testId)
        {
            LogFactory.LogUtt.Debug("Entering GetTest(int) testId = " + testId);
            
            if (testId < 0)
            {
                LogFactory.LogUtt.Error("GetTest - wrong input: " + testId);
                throw new ArgumentException("testId cannot be < 0");
            }
            try
            {

                var filterTests = (ITDFilter)tdConnection.TestFactory.Filter;
                filterTests["TS_TEST_ID"] = testId.ToString();

                var testList = (List)tdConnection.TestFactory.NewList("[force_refresh]" + filterTests.Text);

                if (testList.Count != 1)
                    return null;

                return testList[1] as ITest;
            }
            catch (Exception ex)
            {
                LogFactory.LogUtt.Error("Could not get test", ex);
                throw new ApplicationException("failed to find test by id. Entity not found for path = " + testId, ex);
            }
        }

        /// <summary>
        /// Strips the [td]/[qc] prefix and splits the rest into test name and subject directory for
        /// the four-argument overload. A negative result throws, so callers only ever receive an ID
        /// of 0 or more.
        /// </summary>
        private static int GetTestId(ITDConnection4 tdConnection, string testPath, ref ITest testItself)
        {
            string testPathWithoutPrefix = RemoveQcPrefixFromPath(testPath);
            if (string.IsNullOrEmpty(testPathWithoutPrefix))
            {
                LogFactory.LogUtt.Error("Test Path is empty.");
                throw new ArgumentException("testPath cannot be empty");
            }
            int pathId;

            string testName = GetAlmFileName(testPathWithoutPrefix);
            string subjectPath = GetAlmDirectoryName(testPathWithoutPrefix);


            LogFactory.LogUtt.Debug("Test path wasn't found in cache. testName = " + testName + ", subjectPath = " + subjectPath);

            pathId = GetTestId(tdConnection, subjectPath, testName, ref testItself);

            if (pathId > -1)
            {
                LogFactory.LogUtt.Debug("Test ID was found. adding to cache testName=" + testName + ", subjectPath=" + subjectPath);
            }
            else
            {
                LogFactory.LogUtt.Error("Test ID was NOT found. testName=" + testName + ", subjectPath=" + subjectPath + ". Returning -1");
                throw new ApplicationException("This SNH!!");
            }
            return pathId;
        }

        /// <summary>
        /// Example: "[qc]\Subject\T1" and "[td]Subject\T1" both become "Subject\T1". The backslash
        /// forms are checked first; otherwise "[qc]\" would hit the 4-character branch and keep its
        /// leading backslash. Matching is case-sensitive, so "[QC]" stays in place. Null or empty
        /// input throws ArgumentException.
        /// </summary>
        private static string RemoveQcPrefixFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("path is null or empty.");

            var testPathWithoutPrefix = path;

            if (path.StartsWith("[td]\\") ||
                path.StartsWith("[qc]\\"))
            {
                testPathWithoutPrefix = path.Substring(5);
            }
            else if (path.StartsWith("[td]") ||
                path.StartsWith("[qc]"))
            {
                testPathWithoutPrefix = path.Substring(4);
            }
            LogFactory.LogUtt.Debug("RemoveQcPrefixFromPath: original path = " + path + ", result path = " + testPathWithoutPrefix);
            return testPathWithoutPrefix;
        }

        /// <summary>
        /// Example: "X;;Subject\Folder\Login;" gives path "X;;Subject\Folder", name "Login" and
        /// subject "Subject\Folder" (the last ";;" segment). Tests are filtered by quoted name and
        /// by subject, and the first one whose subject path equals the subject exactly is returned.
        /// </summary>
        private static ITest GetTestFromVPath(ITDConnection tdConnection, string vPath)
        {
            var testFactory = tdConnection.TestFactory as ITestFactory;
            if (testFactory == null)
                return null;

            var testFilter = testFactory.Filter as ITDFilter;
            if (testFilter == null)
                return null;

            var lastIndPos = vPath.LastIndexOf('\\');
            string fileName, path;
            var testName = string.Empty;
            var testSubject = string.Empty;
            var strToTrim = new[] { ';' };
            string[] virtualPathsArr;

            // Without a backslash after index 0, name and subject stay empty and the filter runs
            // with those empty values.
            if(lastIndPos > 0)
            {
                path = vPath.Substring(0, lastIndPos);
                fileName = vPath.Substring(lastIndPos + 1);
                testName = fileName.TrimEnd(strToTrim);

                virtualPathsArr = path.Split(new[] { ";;" }, StringSplitOptions.RemoveEmptyEntries);
                testSubject = virtualPathsArr[virtualPathsArr.Length - 1];
            }


            // The name is quoted so that spaces and operators in it are matched as plain text.
            testFilter[TestName] = "\"" + testName + "\"";
            testFilter[TestSubject] = "^" + testSubject + "^";            

            var testsList = (List)testFactory.NewList("[force_refresh]" + testFilter.Text);

            if (testsList.Count < 1)
                return null;
            
            // The server filter is not taken as final: each candidate's subject node path must
            // equal the subject string exactly, with a case-sensitive comparison.
            for(var i = 1; i <= testsList.Count; i++)
            {
                var test = testsList[i] as ITest;
                if (test != null)
                {
                    // The connection is used only for resources, so a null from this cast does not
                    // affect tests.
                    var testFieldVal = GetBaseFieldFolder(test, tdConnection as ITDConnection4);
                    if (testFieldVal == testSubject)
                        return test;
                }
            }
            return null;
        }

        /// <summary>
        /// Test: the path of the node in TS_SUBJECT. Component: its folder's path. Resource: a path
        /// built by walking up the parent folders. Any other type throws.
        /// </summary>
        private static string GetBaseFieldFolder(IBaseField baseField, ITDConnection4 connection)
        {
            if (baseField is ITest)
            {
                ITest selectedTest = baseField as ITest;
                ISubjectNode selectedObjectSubject = (ISubjectNode)selectedTest[TestSubject];
                return selectedObjectSubject.Path;
            }
            
            if (baseField is IQCResource)
            {
                IQCResource selectedQCRes = (IQCResource)baseField;
                IQCResourceFolderFactory folderFactory = (IQCResourceFolderFactory)connection.QCResourceFolderFactory;
                ITDFilter filter = (ITDFilter)folderFactory.Filter;

                int parentId = selectedQCRes.ParentId;
                string path = "";

                // Each step queries RFO_ID and prepends the folder name, stopping when ParentId is
                // 0. Example: folder B (parent 3) under A (parent 0) gives "B" first, then "A\B".
                while (parentId != 0)
                {
                    filter.set_Filter("RFO_ID", parentId.ToString());
                    IList filterItems = filter.NewList();
                    // Assumes the ID query returns the folder at index 1.
                    IQCResourceFolder resFolder = (IQCResourceFolder)filterItems[1];
                    if (path.Length > 0)
                    {
                        path = resFolder.Name + @"\" + path;
                    }
                    else
                    {
                        path = resFolder.Name;
                    }
                    parentId = resFolder.ParentId;
                }

                return path;
            }

            if (baseField is IComponent)
            {
                IComponent component = baseField as IComponent;
                IComponentFolder folder = (IComponentFolder)component.Folder;
                return folder.Path;
            }

            throw new Exception("Asset type not supported");
        }

        /// <summary>
        /// Null when the connection is not ITDConnection4. A missing resource folder factory throws
        /// InvalidCastException from GetRootResourceFolderFactory.
        /// </summary>
        private static IQCResource GetResourceFromVPath(ITDConnection tdConnection, string vPath)
        {
            var connection4 = tdConnection as ITDConnection4;
            if (connection4 == null)
            {
                return null;
            }
            var rootResourceFolderFactory = GetRootResourceFolderFactory(connection4);

            return GetResource(connection4, rootResourceFolderFactory, vPath);
        }

        private static IQCResourceFolderFactory GetRootResourceFolderFactory(ITDConnection4 connection4)
        {
            
            var resFolderFactory = connection4.QCResourceFolderFactory as IQCResourceFolderFactory;
            if (resFolderFactory == null)
            {
                throw new InvalidCastException("Resource factory root was not detected.");
            }

            return resFolderFactory;
        }

        /// <summary>
        /// Scans the 1-based children and returns the first whose name matches exactly
        /// (case-sensitive). Returns null for a null node or no match.
        /// </summary>
        private static ISysTreeNode GetSysTreeNodeChild(ISysTreeNode rootNode, string childName)
        {
            if (rootNode == null)
            {
                return null;
            }

            for (var i = 1; i <= rootNode.Count; i++)
            {
                var child = rootNode.Child[i];
                if (child.Name == childName)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// Needs at least two ";;"-separated segments: the second-to-last is the folder path and
        /// the last is the resource name. Example: "P;;Resources\Lib;;Data.xls;" gives folder
        /// "Resources\Lib" and name "Data.xls".
        /// </summary>
        private static IQCResource GetResource(ITDConnection4 tdConnection, IQCResourceFolderFactory rootResourceFolderFactory, string strResourcePath)
        {
            var splitStrArr = strResourcePath.Split(new[] { ";;" }, StringSplitOptions.None);
            var splitCount = splitStrArr.Length;
            const char charSeparator = ';';

            // Starts at 1, so the first segment keeps its trailing ';'.
            for (var i = 1; i < splitCount; i++)
            {
                splitStrArr[i] = splitStrArr[i].TrimEnd(charSeparator);
            }

            var qcResFolderPath = splitStrArr[splitCount - 2];
            // A folder path with no inner backslash, e.g. "Resources" or "\Resources\", uses the
            // root folder. Paths like "Resources\Lib" are searched by name.
            var qcResFolder = qcResFolderPath.Trim('\\').Contains("\\") == false ? GetRootsResourceFolder(tdConnection) :
                FindResourceFolderByName(rootResourceFolderFactory, qcResFolderPath, GetAlmFileName(qcResFolderPath));

            if (qcResFolder == null)
            {
                return null;
            }

            // Outer backslashes are trimmed before matching a child's name.
            var qcResourceName = splitStrArr[splitCount - 1].Trim('\\');
            return GetSysTreeNodeChild(qcResFolder, qcResourceName) as IQCResource;
        }

        /// <summary>
        /// Filters folders by quoted name after removing trailing ';'. No hits gives null. One hit
        /// is returned without checking its path. With several hits, the first whose Path equals
        /// resourceFolderPath exactly is returned.
        /// </summary>
        private static IQCResourceFolder FindResourceFolderByName(IQCResourceFolderFactory resourceFolderFactory, string resourceFolderPath, string resourceFolderName)
        {
            var treeFilter = resourceFolderFactory.Filter as ITDFilter;
            if (treeFilter == null)
            {
                return null;
            }
            var treeFolderNameWithoutTrailing = resourceFolderName.TrimEnd(';');

            treeFilter["RFO_NAME"] = "\"" + treeFolderNameWithoutTrailing + "\"";
            var filterItems = treeFilter.NewList();

            if (filterItems.Count == 0)
            {
                return null;
            }

            if (filterItems.Count == 1)
            {
                return (IQCResourceFolder)filterItems[1];
            }

            foreach (IQCResourceFolder qcResourceFolder in filterItems)
            {
                if (resourceFolderPath == qcResourceFolder.Path)
                {
                    return qcResourceFolder;
                }
            }

            return null;
        }

        /// <summary>
        /// Root of the resource folder tree, used by GetResource for single-level folder paths.
        /// Null when the connection or the factory is missing.
        /// </summary>
        private static IQCResourceFolder GetRootsResourceFolder(ITDConnection4 tdConnection)
        {
            if (tdConnection == null)
            {
                return null;
            }
            var resFolderFactory = tdConnection.QCResourceFolderFactory as IQCResourceFolderFactory;
            if (resFolderFactory == null)
            {
                return null;
            }
            return (IQCResourceFolder) resFolderFactory.Root;
        }
        #endregion Private Get methods

    }
}

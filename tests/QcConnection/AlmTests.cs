/*
 * Checks how virtual paths are built, parsed and told apart, how project items are found by them,
 * and how the version control manager and the version command helper service behave. xUnit makes a
 * new instance for each test, so the constructor reconnects before every test: it deletes the
 * history, reads the default command line and runs auto-start. Items are looked up by virtual path
 * through Item and passed to the shared manager. Its check-out is always followed by a check-in or
 * undo before the version lists are asserted.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.Core;
using IXVEVO.Utt.QcConnection;
using Mercury.TD.Client.Ota.QC9;
using Xunit;

namespace Tests.AlmConnection
{
    /// <summary>ALM names, items, version control and version command helpers against the stand-in project (stubs/alm-project.xml), connected through the auto-start command.</summary>
    [Collection("QcConnection")]
    public class AlmTests
    {
        /// <summary>
        /// Each test gets a new manager along with its new test instance; it is only ever given
        /// items that Item has looked up.
        /// </summary>
        readonly IVersionControlManager manager = new BaseUttVersionControlManager();

        /// <summary>
        /// This runs before every test. A failed connection stops the test here instead of showing
        /// up later as confusing lookup failures.
        /// </summary>
        public AlmTests() => Assert.True(QcHost.Connect().Connected);

        /// <summary>
        /// Returns null when no item matches, as the Logout, Nothing and nothing.dll rows show.
        /// </summary>
        static IBaseField Item(string vPath) => AlmUtils.GetItemFromVPath(vPath);

        [Fact]
        public void VirtualTestPath_IsBuiltAndParsedBack()
        {
            // The folder and name are joined with a backslash, between the test prefix and the
            // double-semicolon suffix.
            string vPath = AlmPathUtils.BuildVirtualTestPath(@"Subject\Web", "Login");

            Assert.Equal(@"[QC-TEST];;Subject\Web\Login;;", vPath);
            Assert.True(AlmPathUtils.ParseVPath(vPath, out string name, out string folder));
            Assert.Equal(("Login", @"Subject\Web"), (name, folder));
            // A blank folder becomes the unattached folder instead of an empty segment.
            Assert.Equal(@"[QC-TEST];;[unattached]\T;;", AlmPathUtils.BuildVirtualTestPath(" ", "T"));
            // A path with no backslash has no folder part, so parsing fails.
            Assert.False(AlmPathUtils.ParseVPath("[QC-TEST];;Login;;", out _, out _));
        }

        /// <summary>
        /// A hyphen is rejected in test names but accepted in folder names, a caret is rejected in
        /// folder names, and a blank test name is invalid.
        /// </summary>
        [Theory]
        [InlineData(false, "Login test 2", true)]
        [InlineData(false, "Log-in", false)]
        [InlineData(false, " ", false)]
        [InlineData(true, "My-Folder (old)", true)]
        [InlineData(true, "a^b", false)]
        public void Names_AreValidOnlyWithoutTheIllegalCharacters(bool folder, string name, bool valid)
        {
            Assert.Equal(valid, folder ? AlmPathUtils.IsValidAlmFolderName(name) : AlmPathUtils.IsValidAlmTestName(name));
        }

        [Theory]
        [InlineData(@"[QC-TEST];;Subject\Web\Login;;", "test", true)]
        [InlineData(@"[QC-TEST];;Subject\Web\Log-in;;", "test", false)]
        [InlineData(@"[QC-TEST];;Components\Web\LoginBC;;", "component", true)]
        [InlineData(@"[QC-RESOURCE];;Resources;;common.dll", "resource", true)]
        [InlineData(@"[QC-ATTACH];;Subject\readme.txt;;", "attachment", true)]
        [InlineData(@"C:\scripts\Login", "", false)]
        public void VirtualPaths_AreTold_ByKind(string vPath, string kind, bool valid)
        {
            // Components are asked first because their paths carry the same test prefix as tests,
            // with a Components folder in place of Subject.
            string told = AlmPathUtils.IsBCPath(vPath) ? "component" : AlmPathUtils.IsAlmTestPath(vPath) ? "test"
                : AlmPathUtils.IsAlmResourcePath(vPath) ? "resource" : AlmPathUtils.IsAlmAttachmentPath(vPath) ? "attachment" : "";
            Assert.Equal(kind, told);
            // Kind and validity are separate: the hyphenated Log-in path is still told as a test,
            // yet it is invalid, and a plain file system path fits no kind.
            Assert.Equal(valid, AlmPathUtils.IsValidAlmPath(vPath));
        }

        /// <summary>
        /// Expected is the ID for tests, components and resources and the file name for
        /// attachments; null means no match, and IsAlmItemExists must agree with it.
        /// </summary>
        [Theory]
        [InlineData(@"[QC-TEST];;Subject\Web\Login;;", "1")]
        [InlineData(@"[QC-TEST];;Subject\Web\Logout;;", null)]
        [InlineData(@"[QC-TEST];;Subject\Web\Checkout Or Login;;", null)]  // a name with a filter operator
        [InlineData(@"[QC-TEST];;Components\Web\LoginBC;;", "10")]
        [InlineData(@"[QC-TEST];;Components\Web\Nothing;;", null)]
        [InlineData(@"[QC-RESOURCE];;Resources;;common.dll", "20")]
        [InlineData(@"[QC-RESOURCE];;Resources\Libs;;helpers.dll", "21")]
        [InlineData(@"[QC-RESOURCE];;Resources\Libs;;nothing.dll", null)]
        [InlineData(@"[QC-ATTACH];;Subject\readme.txt;;", "readme.txt")]
        [InlineData(@"[QC-ATTACH];;Subject\Web\Login\a.txt;;", "a.txt")]
        [InlineData(@"[QC-ATTACH];;Subject\Web\Login\b.txt;;", null)]
        public void Items_AreFoundByVirtualPath(string vPath, string expected)
        {
            IBaseField item = Item(vPath);

            // Attachments are compared by get_Name(1), everything else by ID, and a missing item
            // gives null.
            Assert.Equal(expected, item is IAttachment attachment ? attachment.get_Name(1) : item?.ID.ToString());
            Assert.Equal(expected != null, AlmUtils.IsAlmItemExists(vPath));
        }

        [Fact]
        public void Test_IsFoundById_WithItsVirtualPath()
        {
            // Test 3 is a Login in the Old folder, so its path comes from its own folder and not
            // from the Login test with ID 1; an unknown ID gives null.
            Assert.Equal(@"[QC-TEST];;Subject\Web\Old\Login;;", AlmUtils.GetTestVirtualPath(3));
            Assert.Equal("Checkout", AlmUtils.GetTest(2).Name);
            Assert.Null(AlmUtils.GetTestVirtualPath(99));
        }

        [Fact]
        public void NothingIsFound_WhenNotConnected()
        {
            // Connecting to a project that does not exist leaves no connection, so lookups answer
            // null or false instead of throwing.
            QcHost.Connect(QcHost.Arguments(connect: "1", project: "DEFAULT.NOPE"));

            Assert.Null(AlmUtils.GetTdConnection());
            Assert.False(AlmUtils.IsAlmItemExists(@"[QC-TEST];;Subject\Web\Login;;"));
        }

        [Fact]
        public void Test_IsCheckedOutAndIn_WithItsVersions()
        {
            IBaseField test = Item(@"[QC-TEST];;Subject\Web\Checkout;;");

            Assert.True(manager.CheckOut(test, "change", out string error));
            Assert.True(manager.IsCheckedOut(test, out string by));
            Assert.Equal("alex", by);
            // A second check-out of an item already checked out fails, and the error names the
            // user who holds it.
            Assert.False(manager.CheckOut(test, "again", out error));
            Assert.Contains("alex", error);
            // The pending check-out is listed last with version 0. Check-in numbers it 3, which
            // then becomes the current version both as text and as a number.
            Assert.Equal(new[] { 1, 2, 0 }, manager.GetItemVersions(test).Select(v => v.Version));
            Assert.True(manager.CheckIn(test, "done", out error));
            Assert.Equal(("3", 3), (manager.GetItemCurrentVersion(test), manager.GetItemCurrentVersionNumber(test)));
            AlmVersionInfo last = manager.GetItemVersions(test).Last();
            Assert.Equal((3, "alex", "done", false), (last.Version, last.HandledBy, last.Comment, last.IsCheckedOut));
            Assert.False(manager.IsCheckedOut(test, out by));
            // With nothing checked out, undo fails and reports why.
            Assert.False(manager.UnCheckOut(test, out error));
            Assert.NotEmpty(error);
        }

        /// <summary>
        /// firstVersion is true exactly when the item has a single version, and current is its
        /// highest version number.
        /// </summary>
        [Theory]
        [InlineData(@"[QC-TEST];;Subject\Web\Login;;", 1, true)]
        [InlineData(@"[QC-TEST];;Subject\Web\Checkout;;", 2, false)]
        [InlineData(@"[QC-TEST];;Components\Web\LoginBC;;", 1, true)]
        [InlineData(@"[QC-RESOURCE];;Resources\Libs;;helpers.dll", 2, false)]
        public void CheckOut_ThenUndo_LeavesTheVersionsAsTheyWere(string vPath, int current, bool firstVersion)
        {
            IBaseField item = Item(vPath);
            Assert.Equal(firstVersion, manager.IsFirstVersion(item));

            Assert.True(manager.CheckOut(item, "try", out string error));
            // The pending entry is last, marked checked out and carrying the check-out comment and
            // user.
            AlmVersionInfo pending = manager.GetItemVersions(item).Last();
            Assert.Equal((true, "alex", "try"), (pending.IsCheckedOut, pending.HandledBy, pending.Comment));
            Assert.True(manager.UnCheckOut(item, out error));

            // After undo, versions 1 to current remain with no pending entry; for current 2 that
            // is 1 and 2.
            Assert.Equal(Enumerable.Range(1, current), manager.GetItemVersions(item).Select(v => v.Version));
            Assert.Equal(current, manager.GetItemCurrentVersionNumber(item));
            Assert.False(manager.IsCheckedOut(item, out _));
        }

        /// <summary>
        /// With override, a test's check-in replaces its last version, so it keeps 2 versions; the
        /// resource still goes from 2 to 3.
        /// </summary>
        [Theory]
        [InlineData(@"[QC-TEST];;Subject\Web\Checkout;;", 2)]
        [InlineData(@"[QC-RESOURCE];;Resources\Libs;;helpers.dll", 3)] // only tests override
        public void CheckIn_OverridingTheLastVersion_KeepsItsNumber_ForTests(string vPath, int versions)
        {
            IBaseField item = Item(vPath);
            // The result is not checked; only the check-in below is under test.
            manager.CheckOut(item, "", out _);

            Assert.True(manager.CheckIn(item, "replaced", true, out string error));
            Assert.Equal(versions, manager.GetItemVersions(item).Count());
            Assert.Equal("replaced", manager.GetItemVersions(item).Last().Comment);
        }

        [Fact]
        public void VersionCommandHelpers_AreBuiltThroughTheDoozer_FromTheAddInTree()
        {
            string manifest = Path.Combine(Path.GetTempPath(), "qc-tests-helper.addin");
            // The manifest imports this test assembly and registers RecordingHelper under the
            // helpers path for the TestScript script type.
            File.WriteAllText(manifest, $@"<AddIn name='Test host'><Runtime><Import assembly='Tests.dll'/></Runtime>
                <Path name='{UttVersionCmdHelperService.AddInVesrionCommandHelpersPath}'>
                <VersionCommandHelper id='T' scriptType='TestScript' class='{typeof(RecordingHelper).FullName}'/></Path></AddIn>");
            AddInTree.Load(manifest);

            // Exactly one descriptor must carry the script type from the manifest.
            UttVersionCmdHelperDescriptor descriptor = UttVersionCmdHelperService.Instance.GetAllVersionCommandHelperDescriptors()
                .Single(d => d.ScriptTypeName == "TestScript");
            Assert.Equal(typeof(RecordingHelper).FullName, descriptor.ClassName);
            Assert.IsType<RecordingHelper>(descriptor.CommandHelper);
            Assert.IsType<RecordingHelper>(UttVersionCmdHelperService.Instance.GetVersionCommandHelper("TestScript"));
            // A script type with no registered helper gives null.
            Assert.Null(UttVersionCmdHelperService.Instance.GetVersionCommandHelper("Other"));
        }

        /// <summary>
        /// Every method is empty; the class only has to be a public type that the add-in tree can
        /// create from its full name.
        /// </summary>
        public class RecordingHelper : IUttVersionCommandHelper
        {
            public void ExecuteCheckInCommand(object item) { }
            public void ExecuteCheckOutCommand(object item) { }
            public void ExecuteUndoCheckOutCommand(object item) { }
            public void ExecuteViewHistoryCommand(object item) { }
            public void ExecuteViewBaselineHistoryCommand(object item) { }
            public void ExecuteCheckInCommand(object item, bool useUI, string comments) { }
            public void ExecuteCheckOutCommand(object item, bool useUI, string comments) { }
        }
    }
}

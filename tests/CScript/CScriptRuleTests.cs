/*
 * Covers two groups of rules. The folding tests build a script through ScriptHost, open Action.c
 * so the workbench parses it, and read the fold text from the parsed unit. The rest drive the
 * HeadersManager singleton directly with file paths under a fresh GUID folder that is never
 * created, so graphs from different tests share no nodes.
 */
using System.IO;
using System.Linq;
using IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser;
using Xunit;
using static Tests.CScript.ScriptHost;

namespace Tests.CScript
{
    /// <summary>The rules that parsing rests on: step folding text, and the headers manager's dependency, dirty and cleanup rules.</summary>
    [Collection("Workbench")]
    public class CScriptRuleTests
    {
        [Theory]
        [InlineData("web_url(\"Home\",\n\"URL=http://h/a\",\nLAST);", "web_url Home http://h/a")]                  // ParameterOnly index, ValueOnly attribute
        [InlineData("web_submit_data(\"s\",\n\"Action=http://h/l\", \"Method=POST\",\nLAST);", "web_submit_data form Action=http://h/l Method=POST")] // text, NameAndValue
        [InlineData("web_reg_find(\"Text=Welcome\",\n\nLAST);", "web_reg_find check")]                         // DoNotDisplay keeps the text only
        [InlineData("lr_think_time(\n\n1);", "lr_think_time")]                                                 // no folding rule
        [InlineData("lr_start_transaction(\"a_transaction_name_long_enough_to_pass_eighty_characters_in_one_line__\");",
                    "lr_start_transaction a_transaction_name_long_enough_to_pass_eighty_characters_in_one_line__")] // length limit alone
        [InlineData("web_url(\"Home\",\n\"URL=x\");", null)]                                                    // two lines, short: not folded
        public void StepCallsFoldByTheStepServiceRules(string call, string foldText)
        {
            // The call sits on its own lines inside Action, so a step fold is the only region any
            // case expects.
            string dir = Script(("Action.c", "Action()\n{\n" + call + "\nreturn 0;\n}\n"));
            Open(Path.Combine(dir, "Action.c"));
            // SingleOrDefault gives null when nothing folds; Name is the text shown for the fold.
            Assert.Equal(foldText, Unit(Path.Combine(dir, "Action.c")).FoldingRegions.SingleOrDefault()?.Name);
        }

        [Fact]
        public void FoldingIsOffWhenStepsFoldingIsOff()
        {
            string dir = Script(("Action.c", "Action()\n{\nlr_think_time(\n\n1);\n}\n"));
            // Config is a shared service, so the setting is put back in finally even when the
            // assertion fails.
            Config.FoldingSettings.EnableStepsFolding = false;
            try
            {
                Open(Path.Combine(dir, "Action.c"));
                Assert.Empty(Unit(Path.Combine(dir, "Action.c")).FoldingRegions);
            }
            finally { Config.FoldingSettings.EnableStepsFolding = true; }
        }

        static string[] Files(params string[] names)
        {
            // Only the paths are built; they serve as keys in the headers manager.
            string dir = Path.Combine(Path.GetTempPath(), "hm-" + System.Guid.NewGuid().ToString("N"));
            return names.Select(n => Path.Combine(dir, n)).ToArray();
        }

        [Fact]
        public void DependenciesAreDirectedTransitiveAndNeverTwoWay()
        {
            var hm = HeadersManager.Instance;
            var f = Files("a.c", "b.h", "c.h");
            // A file depending on itself is not added at all.
            hm.AddDependency(f[0], f[0]);
            Assert.False(hm.DoesExist(f[0]));
            hm.AddDependency(f[0], f[1]);
            hm.AddDependency(f[1], f[2]);
            // ContainsDependency follows the chain: a.c reaches c.h through b.h.
            Assert.True(hm.ContainsDependency(f[0], f[2]));
            Assert.False(hm.ContainsDependency(f[2], f[0]));
            Assert.Equal(new[] { f[1], f[2] }, hm.GetAllDependencyFiles(f[0]));
            // Ancestors come nearest first: b.h, then a.c.
            Assert.Equal(new[] { f[1], f[0] }, hm.GetAllAnchestors(f[2]).Select(v => v.Data));

            // Adding c.h to b.h while b.h to c.h exists leaves only the new direction.
            hm.AddDependency(f[2], f[1]);
            Assert.False(hm.ContainsDependency(f[1], f[2]));
            Assert.True(hm.ContainsDependency(f[2], f[1]));
        }

        [Fact]
        public void TypesAreResolvedPerFileAndReachDirectIncludersOnly()
        {
            var hm = HeadersManager.Instance;
            var f = Files("a.c", "b.h", "c.h");
            hm.AddDependency(f[0], f[1]);
            hm.AddDependency(f[1], f[2]);
            Assert.False(hm.IsResolved(f[1]));
            // The duplicate b_t is kept once, and setting types is what makes b.h resolved.
            hm.SetDefinedTypes(f[1], new[] { "b_t", "b_t" });
            hm.SetDefinedTypes(f[2], new[] { "c_t" });
            Assert.True(hm.IsResolved(f[1]));
            // a.c sees b.h's type but not c_t, which it reaches only through b.h.
            Assert.Equal(new[] { "b_t" }, hm.GetIncludedTypes(f[0]));
            hm.ClearDefinedTypes(f[1]);
            Assert.Empty(hm.GetIncludedTypes(f[0]));
        }

        [Fact]
        public void DirtySpreadsUpToIncludersAndIsClearedDownFromAParsedFile()
        {
            var hm = HeadersManager.Instance;
            var f = Files("a.c", "b.h", "c.h", "d.c");
            hm.AddDependency(f[0], f[1]);
            hm.AddDependency(f[1], f[2]);
            hm.AddDependency(f[3], f[1]);

            // Dirty spreads up: marking c.h marks b.h and both of its includers, a.c and d.c.
            hm.MarkDirty(f[2]);
            Assert.True(f.All(hm.IsDirty));
            Assert.True(hm.HasDirtyDependency(f[0]));

            // Clearing a.c also clears what it includes, b.h and c.h, but not d.c, which stays
            // dirty even though its dependencies are now clean.
            hm.UnMarkDirty(f[0]);
            Assert.Equal(new[] { false, false, false, true }, f.Select(hm.IsDirty));
            Assert.False(hm.HasDirtyDependency(f[3]));
        }

        [Fact]
        public void IncludeDiamondsAndCyclesGiveEachAncestorOnce()
        {
            var hm = HeadersManager.Instance;
            var f = Files("a.c", "b.h", "c.h", "d.h", "e.h");
            hm.AddDependency(f[0], f[1]);
            hm.AddDependency(f[0], f[2]);
            hm.AddDependency(f[1], f[3]);
            hm.AddDependency(f[2], f[3]);
            // d.h is reached through b.h and c.h; a.c, above both, is listed once and after them.
            Assert.Equal(new[] { f[1], f[2], f[0] }, hm.GetAllAnchestors(f[3]).Select(v => v.Data));

            hm.AddDependency(f[3], f[4]);
            hm.AddDependency(f[4], f[1]);  // b.h, d.h and e.h include each other in a cycle
            hm.MarkDirty(f[4]);
            // Marking inside the b.h, d.h, e.h cycle ends and marks every file, including a.c and
            // c.h.
            Assert.True(f.All(hm.IsDirty));
        }

        [Fact]
        public void CleanupDropsDirectIncludesHeadersNoCodeFileReachesAndRemovedFiles()
        {
            var hm = HeadersManager.Instance;
            var f = Files("a.c", "b.h", "c.h", "d.c", "e.h");
            hm.AddDependency(f[0], f[1]);
            hm.AddDependency(f[1], f[2]);
            hm.AddDependency(f[3], f[4]);
            hm.SetDefinedTypes(f[3], new[] { "d_t" });

            // Removing a.c's direct includes leaves b.h with no includer.
            hm.RemoveDirectDependencies(f[0]);
            Assert.False(hm.ContainsDependency(f[0], f[1]));
            Assert.Empty(hm.GetDirectAnchestors(f[1]));

            // Unused headers go: b.h and c.h are reached by no code file now, while e.h stays
            // because d.c includes it, and the code files a.c and d.c remain.
            hm.RemoveUnusedDependencies();
            Assert.Equal(new[] { true, false, false, true, true }, f.Select(hm.DoesExist));

            // Removing d.c drops the file together with its recorded types.
            hm.RemoveFile(f[3]);
            Assert.False(hm.DoesExist(f[3]));
            Assert.Empty(hm.GetIncludeFileTypes(f[3]));
        }
    }
}

using System;
using System.IO;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Gui;
using IXVEVO.LR.VuGen.Dom.VuGenC;
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;
using Xunit;

namespace Tests.CScript
{
    /// <summary>The C script tests share the host's singletons (workbench, parser service, headers manager), so they run alone.</summary>
    [CollectionDefinition("Workbench", DisableParallelization = true)]
    public class WorkbenchCollection { }

    /// <summary>The host's part: the 001 manifest in the add-in tree, the script IDE's services, scripts in temp folders.</summary>
    static class ScriptHost
    {
        static ScriptHost()
        {
            AddInTree.Load(Path.Combine(AppContext.BaseDirectory, "IXVEVO.LR.Vugen.FrontEnd.CoreAddins.addin"));
            VuGenServiceManager.Initialize();
        }

        public static IVugenConfigurationService Config => VuGenServiceManager.GetService<IVugenConfigurationService>();

        /// <summary>A new script folder with the files (name, text), opened in the project service.</summary>
        public static string Script(params (string Name, string Text)[] files)
        {
            string dir = Path.Combine(Path.GetTempPath(), "cscript-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var f in files) File.WriteAllText(Path.Combine(dir, f.Name), f.Text);
            VuGenServiceManager.GetService<IVuGenProjectService>().OpenScript(dir);
            return dir;
        }

        /// <summary>Opens the file in an editor view, as the workbench does: it is parsed and becomes the active view.</summary>
        public static TextEditorViewContent Open(string path)
        {
            var view = new TextEditorViewContent(path);
            WorkbenchSingleton.Workbench.ShowView(view);
            return view;
        }

        public static VuGenCCompilationUnit Unit(string path) =>
            ParserService.GetExistingParseInformation(path)?.CompilationUnit as VuGenCCompilationUnit;
    }
}

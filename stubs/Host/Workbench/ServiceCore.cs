// Stand-in for the script IDE's service layer (IXVEVO.LR.VuGen.ServiceCore): the service manager and the
// configuration, project and protocol services, with the script and step data types the C add-in reads.
// A script is a folder: its .c files are its actions, its other files are its extra files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.LR.VuGen.ServiceCore.Data.ProjectSystem;
using IXVEVO.LR.VuGen.ServiceCore.Data.Protocol;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;
using IXVEVO.Utt.ProjectSystem;
using IXVEVO.Utt.ProjectSystem.ScriptItems;

namespace IXVEVO.LR.VuGen.ServiceCore
{
    public static class VuGenServiceManager
    {
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        public static bool IsInitialized { get; private set; }

        /// <summary>Registers the configuration, project, protocol and step services (those not yet registered).</summary>
        public static void Initialize()
        {
            lock (Services)
            {
                Add<IVugenConfigurationService>(new VugenConfigurationService());
                Add<IVuGenProjectService>(new VuGenProjectService());
                Add<IProtocolService>(new ProtocolService());
                Add<IStepService>(new BackEnd.StepManager.Step.StepService());
                IsInitialized = true;
            }
        }

        private static void Add<T>(T service) where T : class
        {
            lock (Services)
                if (!Services.ContainsKey(typeof(T))) Services[typeof(T)] = service;
        }

        public static T GetService<T>() where T : class
        {
            lock (Services) return Services.TryGetValue(typeof(T), out var s) ? (T)s : null;
        }
    }

    public class VugenConfigurationService : IVugenConfigurationService
    {
        public IParserConfiguration Parser { get; } = new ParserConfiguration();
        public ICodeCompletionConfiguration CodeCompletionSettings { get; } = new CodeCompletionConfiguration();
        public IFoldingConfiguration FoldingSettings { get; } = new FoldingConfiguration();

        private class ParserConfiguration : IParserConfiguration
        {
            public bool EnableCLanguageParser { get; set; } = true;
        }

        private class CodeCompletionConfiguration : ICodeCompletionConfiguration
        {
            public bool EnableCodeCompletion { get; set; } = true;
            public bool MethodInsightEnabled { get; set; } = true;
            public bool CompleteWhenTyping { get; set; } = true;
            public bool InsightRefreshOnComma { get; set; } = true;
        }

        private class FoldingConfiguration : IFoldingConfiguration
        {
            public bool EnableFolding { get; set; } = true;
            public bool EnableStepsFolding { get; set; } = true;
            public int FoldedStepMinimumLines { get; set; } = 2;
            public int FoldedStepMinimumLength { get; set; } = 80;
        }
    }

    /// <summary>Scripts opened in the IDE; the last opened is the active one.</summary>
    public class VuGenProjectService : IVuGenProjectService
    {
        private readonly List<VuGenScript> _scripts = new List<VuGenScript>();
        private VuGenScript _active;

        public IVuGenScript OpenScript(string folder)
        {
            var full = Path.GetFullPath(folder);
            lock (_scripts)
            {
                _active = _scripts.FirstOrDefault(s => s.FolderPath == full);
                if (_active == null) _scripts.Add(_active = new VuGenScript(full));
                return _active;
            }
        }

        public IVuGenScript GetActiveScript() => _active;

        public IScriptItem GetScriptItemByFilename(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return null;
            lock (_scripts)
                return _scripts.Select(s => s.GetItem(fileName)).FirstOrDefault(i => i != null);
        }
    }

    public class ProtocolService : IProtocolService
    {
        private readonly Dictionary<string, ILanguage> _languages = new Dictionary<string, ILanguage>(StringComparer.OrdinalIgnoreCase)
        {
            { "C", new Language("C") }
        };

        public ILanguage GetLanguageByName(string name) => _languages.TryGetValue(name, out var l) ? l : null;
    }
}

namespace IXVEVO.LR.VuGen.ServiceCore.Interfaces
{
    public interface IParserConfiguration
    {
        bool EnableCLanguageParser { get; set; }
    }

    public interface ICodeCompletionConfiguration
    {
        bool EnableCodeCompletion { get; set; }
        bool MethodInsightEnabled { get; set; }
        bool CompleteWhenTyping { get; set; }
        bool InsightRefreshOnComma { get; set; }
    }

    public interface IFoldingConfiguration
    {
        bool EnableFolding { get; set; }
        bool EnableStepsFolding { get; set; }
        int FoldedStepMinimumLines { get; set; }
        int FoldedStepMinimumLength { get; set; }
    }

    public interface IVugenConfigurationService
    {
        IParserConfiguration Parser { get; }
        ICodeCompletionConfiguration CodeCompletionSettings { get; }
        IFoldingConfiguration FoldingSettings { get; }
    }

    public interface IVuGenProjectService
    {
        IVuGenScript OpenScript(string folder);
        IVuGenScript GetActiveScript();
        IScriptItem GetScriptItemByFilename(string fileName);
    }

    public interface IProtocolService
    {
        ILanguage GetLanguageByName(string name);
    }

    public interface IStepService
    {
        /// <summary>The API steps of the script's protocol, in groups (all steps when script is null).</summary>
        System.Collections.ObjectModel.ReadOnlyCollection<Data.StepService.UIStepsGroup> GetSupportedSteps(IVuGenScript script);
        /// <summary>The calls of the given steps in the active script's parsed actions.</summary>
        IEnumerable<Data.StepService.IStepModel> GetTransactions(IEnumerable<string> stepNames);
    }
}

namespace IXVEVO.LR.VuGen.ServiceCore.Data.ProjectSystem
{
    public interface IVuGenScript : IScript
    {
        IScriptItem GetActionByFileName(string fileName);
        /// <summary>The script's .c files; reload re-reads the folder.</summary>
        IEnumerable<IScriptItem> GetActions(bool reload);
        /// <summary>The script's other files; reload re-reads the folder.</summary>
        IEnumerable<IScriptItem> GetExtraFiles(bool reload);
    }

    public class VuGenScript : IVuGenScript
    {
        private List<IScriptItem> _actions, _extraFiles;

        public VuGenScript(string folderPath) { FolderPath = folderPath; Load(); }

        public string FolderPath { get; }

        private void Load()
        {
            var files = Directory.GetFiles(FolderPath).OrderBy(f => f, StringComparer.Ordinal).ToList();
            _actions = files.Where(f => Path.GetExtension(f) == ".c").Select(f => (IScriptItem)new ScriptItem(this, f)).ToList();
            _extraFiles = files.Where(f => Path.GetExtension(f) != ".c").Select(f => (IScriptItem)new ScriptItem(this, f)).ToList();
        }

        public IEnumerable<IScriptItem> GetActions(bool reload) { if (reload) Load(); return _actions; }

        public IEnumerable<IScriptItem> GetExtraFiles(bool reload) { if (reload) Load(); return _extraFiles; }

        public IScriptItem GetActionByFileName(string fileName) => Find(_actions, fileName);

        internal IScriptItem GetItem(string fileName) => Find(_actions, fileName) ?? Find(_extraFiles, fileName);

        private static IScriptItem Find(IEnumerable<IScriptItem> items, string fileName)
        {
            var full = Path.GetFullPath(fileName);
            return items.FirstOrDefault(i => i.FullFileName == full);
        }
    }
}

namespace IXVEVO.LR.VuGen.ServiceCore.Data.Protocol
{
    public interface ILanguage
    {
        string Name { get; }
    }

    public class Language : ILanguage
    {
        public Language(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => Name;
    }
}

namespace IXVEVO.Utt.ProjectSystem
{
    public interface IScript
    {
        string FolderPath { get; }
    }
}

namespace IXVEVO.Utt.ProjectSystem.ScriptItems
{
    public interface IScriptItem
    {
        string FullFileName { get; }
        IScript Script { get; }
    }

    public class ScriptItem : IScriptItem
    {
        public ScriptItem(IScript script, string fullFileName) { Script = script; FullFileName = fullFileName; }
        public string FullFileName { get; }
        public IScript Script { get; }
    }
}

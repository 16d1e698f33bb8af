// Stand-in for the script IDE's step service and step data (IXVEVO.LR.VuGen.BackEnd.StepManager,
// IXVEVO.LR.VuGen.ServiceCore.Data.StepService): the API steps with their arguments and folding rules,
// read from steps.xml in the host's bin folder (stubs/steps.xml), and the step calls of the active script.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using ICSharpCode.SharpDevelop;
using IXVEVO.LR.VuGen.BackEnd.StepManager.StepData;
using IXVEVO.LR.VuGen.Dom.VuGenC;
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.VuGen.ServiceCore.Data.ProjectSystem;
using IXVEVO.LR.VuGen.ServiceCore.Data.StepService;
using IXVEVO.LR.VuGen.ServiceCore.Enums;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;
using IXVEVO.LR.Vugen.Common;

namespace IXVEVO.LR.VuGen.ServiceCore.Enums
{
    public enum ParameterType { String, Constant, Variable, Parameter, MultiLineString }

    /// <summary>How a folding rule shows an argument: "name=value", the value only, the whole argument, or nothing.</summary>
    public enum FoldingDisplayType { NameAndValue, ValueOnly, ParameterOnly, DoNotDisplay }
}

namespace IXVEVO.LR.VuGen.ServiceCore.Data.StepService
{
    public class FunctionCallParameter
    {
        public FunctionCallParameter(string value, ParameterType type) { Value = value; Type = type; }
        public string Value { get; }
        public ParameterType Type { get; }
        public override string ToString() => Value;
    }

    public class FunctionCallParametersList : List<FunctionCallParameter> { }

    public class CodeCompletionArgument
    {
        public string Name { get; set; }
    }

    public class CodeCompletionMethod
    {
        public string Name { get; set; }
        public List<CodeCompletionArgument> Arguments { get; } = new List<CodeCompletionArgument>();
    }

    public class UIStep
    {
        public string Name { get; set; }
        public List<CodeCompletionMethod> CodeCompletionMethods { get; } = new List<CodeCompletionMethod>();
        public List<StepFolding> StepFoldings { get; } = new List<StepFolding>();
    }

    public class UIStepsGroup
    {
        public string Name { get; set; }
        public List<UIStep> Steps { get; } = new List<UIStep>();
    }

    public interface IStepModel
    {
        FunctionCall FunctionCall { get; }
    }

    public class StepModel : IStepModel
    {
        public StepModel(FunctionCall functionCall) { FunctionCall = functionCall; }
        public FunctionCall FunctionCall { get; }
    }
}

namespace IXVEVO.LR.VuGen.BackEnd.StepManager.StepData
{
    /// <summary>An argument a folding rule shows: by position (Index &gt;= 0), or, with Index &lt; 0, the attribute "AttributeName=" in any string argument.</summary>
    public class IndexWithKey
    {
        public IndexWithKey(int index, string attributeName) { Index = index; AttributeName = attributeName; }
        public int Index { get; }
        public string AttributeName { get; }
    }

    /// <summary>One folding rule of a step: a fixed text and the arguments shown in the folded line.</summary>
    public class StepFolding
    {
        public string Text { get; set; }
        public FoldingDisplayType DisplayType { get; set; }
        public List<IndexWithKey> Indecies { get; } = new List<IndexWithKey>();
        public bool HasText => !string.IsNullOrEmpty(Text);
        public bool HasIndicies => Indecies.Any(i => i.Index >= 0);
        public bool HasAttributes => Indecies.Any(i => i.Index < 0 && !string.IsNullOrEmpty(i.AttributeName));
    }
}

namespace IXVEVO.LR.VuGen.ServiceCore.Descriptors
{
    /// <summary>
    /// Reads the steps file: &lt;Steps&gt;&lt;Group name&gt;&lt;Step name&gt; with &lt;Method name&gt;&lt;Arg name/&gt;
    /// and &lt;Folding text display&gt;&lt;Index index attribute/&gt; children.
    /// </summary>
    public static class StepsFileDescriptor
    {
        public static ReadOnlyCollection<UIStepsGroup> Load(string path)
        {
            var groups = new List<UIStepsGroup>();
            foreach (XElement g in XDocument.Load(path).Root.Elements("Group"))
            {
                var group = new UIStepsGroup { Name = (string)g.Attribute("name") };
                foreach (XElement s in g.Elements("Step"))
                {
                    var step = new UIStep { Name = (string)s.Attribute("name") };
                    foreach (XElement m in s.Elements("Method"))
                    {
                        var method = new CodeCompletionMethod { Name = (string)m.Attribute("name") };
                        method.Arguments.AddRange(m.Elements("Arg").Select(a => new CodeCompletionArgument { Name = (string)a.Attribute("name") }));
                        step.CodeCompletionMethods.Add(method);
                    }
                    foreach (XElement f in s.Elements("Folding"))
                    {
                        var folding = new StepFolding
                        {
                            Text = (string)f.Attribute("text"),
                            DisplayType = Enum.Parse<FoldingDisplayType>((string)f.Attribute("display") ?? nameof(FoldingDisplayType.NameAndValue))
                        };
                        folding.Indecies.AddRange(f.Elements("Index").Select(i => new IndexWithKey((int?)i.Attribute("index") ?? -1, (string)i.Attribute("attribute"))));
                        step.StepFoldings.Add(folding);
                    }
                    group.Steps.Add(step);
                }
                groups.Add(group);
            }
            return groups.AsReadOnly();
        }
    }
}

namespace IXVEVO.LR.VuGen.BackEnd.StepManager.Step
{
    public class StepService : IStepService
    {
        /// <summary>Taken by whoever reads or writes script files on behalf of the steps.</summary>
        public static readonly object FileLock = new object();

        private ReadOnlyCollection<UIStepsGroup> _steps;

        public static string StepsFile => System.IO.Path.Combine(VuGenDirectories.Bin, "steps.xml");

        public ReadOnlyCollection<UIStepsGroup> GetSupportedSteps(IVuGenScript script)
        {
            return _steps ??= ServiceCore.Descriptors.StepsFileDescriptor.Load(StepsFile);
        }

        public IEnumerable<IStepModel> GetTransactions(IEnumerable<string> stepNames)
        {
            var names = new HashSet<string>(stepNames);
            var script = VuGenServiceManager.GetService<IVuGenProjectService>()?.GetActiveScript();
            if (script == null) return Enumerable.Empty<IStepModel>();
            return script.GetActions(false)
                .Select(a => ParserService.GetExistingParseInformation(a.FullFileName)?.CompilationUnit as VuGenCompilationUnit)
                .Where(u => u != null)
                .SelectMany(u => u.FunctionCalls)
                .Where(c => names.Contains(c.Signature.Name))
                .Select(c => (IStepModel)new StepModel(c))
                .ToList();
        }
    }
}

// Stand-ins for the IDE framework and script IDE helpers the C script add-in calls: the logger
// (IXVEVO.Utt.Logger), the error pad service (IXVEVO.Utt.InformationPanes), argument guards and locks
// (IXVEVO.Utt.Common), and the script IDE's common pieces (IXVEVO.LR.Vugen.Common: Log, directories,
// step names, script file encoding, string resources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ICSharpCode.SharpDevelop;

namespace IXVEVO.Utt.Logger
{
    public interface ILogger
    {
        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }

    /// <summary>Writes the messages to the trace listeners.</summary>
    public class Logger : ILogger
    {
        private readonly string _name;
        public Logger(string name) { _name = name; }
        private void Add(string level, string message) => System.Diagnostics.Trace.WriteLine($"{_name} {level} {message}");
        public void Debug(string message) => Add("DEBUG", message);
        public void Info(string message) => Add("INFO", message);
        public void Warn(string message) => Add("WARN", message);
        public void Error(string message) => Add("ERROR", message);
    }
}

namespace IXVEVO.Utt.InformationPanes
{
    public enum TaskType { Error, Warning, Message }

    public class TaskCategory
    {
        public TaskCategory(string name, string displayName, string image) { Name = name; }
        public string Name { get; }
    }

    /// <summary>An error pad entry.</summary>
    public class Task
    {
        public Task(FileName fileName, string description, int column, int line, TaskType taskType, TaskCategory category)
        {
            FileName = fileName; Description = description; Column = column; Line = line; TaskType = taskType; Category = category;
        }
        public FileName FileName { get; }
        public string Description { get; }
        public int Column { get; }
        public int Line { get; }
        public TaskType TaskType { get; }
        public TaskCategory Category { get; }
        public override string ToString() => $"[{Category.Name}] {FileName}({Line},{Column}): {TaskType}: {Description}";
    }

    /// <summary>The error pad's content: tasks under named categories.</summary>
    public class UttErrorService
    {
        public static UttErrorService Instance { get; } = new UttErrorService();

        private readonly List<TaskCategory> _categories = new List<TaskCategory>();
        private readonly List<Task> _tasks = new List<Task>();

        public IList<Task> Tasks { get { lock (_tasks) return _tasks.ToList(); } }

        public bool CategoryExists(string name) => GetCategory(name) != null;

        public TaskCategory GetCategory(string name) { lock (_categories) return _categories.FirstOrDefault(c => c.Name == name); }

        public TaskCategory AddCategory(string name, string displayName, string image)
        {
            var category = new TaskCategory(name, displayName, image);
            lock (_categories) _categories.Add(category);
            return category;
        }

        public void AddTask(Task task) { lock (_tasks) _tasks.Add(task); }

        public void Clear(Func<Task, bool> match) { lock (_tasks) _tasks.RemoveAll(t => match(t)); }
    }
}

namespace IXVEVO.Utt.Common
{
    public static class MethodGuard
    {
        public static void ArgumentNotNullOrEmptyString(string value, string name)
        {
            if (value == null) throw new ArgumentNullException(name);
            if (value.Length == 0) throw new ArgumentException("The string must not be empty.", name);
        }
    }

    /// <summary>Exclusive lock on an object, taken and released in separate calls on the same thread.</summary>
    public static class SafeLocker
    {
        public static void Lock(object lockObject) => Monitor.Enter(lockObject);
        public static void UnLock(object lockObject) => Monitor.Exit(lockObject);
    }
}

namespace IXVEVO.Utt.Common.Extensions
{
    /// <summary>The add-in imports this namespace; none of its members are called.</summary>
    internal static class ExtensionsNamespace { }
}

namespace IXVEVO.LR.Vugen.Common
{
    public static class Log
    {
        public static IXVEVO.Utt.Logger.Logger VuGen { get; } = new IXVEVO.Utt.Logger.Logger("VuGen");
    }

    /// <summary>The host's folders: Bin holds its tools (cpp.exe) and data files (steps.xml), Include its C headers.</summary>
    public static class VuGenDirectories
    {
        public static string Bin { get; set; } = AppContext.BaseDirectory;
        public static string Include => Path.Combine(Bin, "include");
    }

    public static class VuGenEncodingUtil
    {
        public static Encoding DefaultScriptFileEncoding { get; } = new UTF8Encoding(false);
    }

    public static class StepNames
    {
        public static class SpessialSteps
        {
            public const string PrefixWithUnderscore = "lr_";
            public const string StartTransaction = "start_transaction";
            public const string EndTransaction = "end_transaction";
            public const string StartSubTransaction = "start_sub_transaction";
            public const string EndSubTransaction = "end_sub_transaction";
            public const string StartTransactionInstance = "start_transaction_instance";
            public const string EndTransactionInstance = "end_transaction_instance";
        }
    }
}

namespace IXVEVO.LR.Vugen.Common.StringResources
{
    public static class GeneratingStrings
    {
        public static string ParserErrors_Category => "C Parser Errors";
    }

    public static class VuGenCStrings
    {
        public static string VuGen_VuGenCStrings_LrApiStep_Tooltip => "API step: {0}";
        public static string VuGen_VuGenCStrings_LrApiConstant_Tooltip => "API constant: {0}";
    }
}

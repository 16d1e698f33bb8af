// Stand-in for the workbench core's add-in tree (ICSharpCode.Core): reads the add-ins' .addin manifests
// (<Runtime><Import assembly><Doozer/><ConditionEvaluator/></Import></Runtime>, <Path name><Codon .../></Path>,
// <Condition name> around codons), keeps their codons by path and builds items through the doozers
// ("Class" built in, others declared by the manifests). Codons whose doozer is unknown stay plain codons.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace ICSharpCode.Core
{
    public static class AddInTree
    {
        static readonly List<AddIn> addIns = new List<AddIn>();
        static readonly Dictionary<string, AddInTreeNode> nodes = new Dictionary<string, AddInTreeNode>();
        static readonly Dictionary<string, Lazy<IDoozer>> doozers = new Dictionary<string, Lazy<IDoozer>>
        {
            ["Class"] = new Lazy<IDoozer>(() => new ClassDoozer())
        };
        static readonly Dictionary<string, Lazy<IConditionEvaluator>> evaluators = new Dictionary<string, Lazy<IConditionEvaluator>>();

        /// <summary>Reads one manifest into the tree; a file read before is not read again.</summary>
        public static AddIn Load(string fileName)
        {
            fileName = Path.GetFullPath(fileName);
            lock (nodes)
            {
                AddIn addIn = addIns.FirstOrDefault(a => a.FileName == fileName);
                if (addIn != null)
                    return addIn;
                XElement root = XDocument.Load(fileName).Root;
                addIn = new AddIn((string)root.Attribute("name"), fileName);
                foreach (XElement import in root.Elements("Runtime").Elements("Import"))
                {
                    addIn.Imports.Add((string)import.Attribute("assembly"));
                    foreach (XElement d in import.Elements("Doozer"))
                        doozers[(string)d.Attribute("name")] = new Lazy<IDoozer>(() => (IDoozer)addIn.CreateObject((string)d.Attribute("class")));
                    foreach (XElement c in import.Elements("ConditionEvaluator"))
                        evaluators[(string)c.Attribute("name")] = new Lazy<IConditionEvaluator>(() => (IConditionEvaluator)addIn.CreateObject((string)c.Attribute("class")));
                }
                foreach (XElement path in root.Elements("Path"))
                    AddCodons(addIn, (string)path.Attribute("name"), path, new Condition[0]);
                addIns.Add(addIn);
                return addIn;
            }
        }

        static void AddCodons(AddIn addIn, string path, XElement parent, Condition[] conditions)
        {
            foreach (XElement e in parent.Elements())
            {
                Properties properties = new Properties();
                foreach (XAttribute a in e.Attributes())
                    properties[a.Name.LocalName] = a.Value;
                // Only elements named Condition nest conditions here; the And, Or and Not elements
                // that ICSharpCode.Core reads as combined conditions become plain codons in this
                // stub.
                if (e.Name.LocalName == "Condition")
                {
                    // Only the condition's name is kept, so an evaluator sees no other attribute
                    // of the Condition element, unlike ICSharpCode.Core, whose Condition carries
                    // all of its properties.
                    AddCodons(addIn, path, e, conditions.Append(new Condition(properties["name"])).ToArray());
                    continue;
                }
                Codon codon = new Codon(addIn, e.Name.LocalName, properties, conditions);
                Node(path).codons.Add(codon);
                if (e.HasElements)
                    AddCodons(addIn, path.TrimEnd('/') + "/" + codon.Id, e, new Condition[0]);
            }
        }

        static AddInTreeNode Node(string path)
        {
            path = "/" + path.Trim('/');
            if (!nodes.TryGetValue(path, out AddInTreeNode node))
                nodes[path] = node = new AddInTreeNode();
            return node;
        }

        public static AddInTreeNode GetTreeNode(string path, bool throwOnNotFound = true)
        {
            lock (nodes)
            {
                if (nodes.TryGetValue("/" + path.Trim('/'), out AddInTreeNode node))
                    return node;
            }
            if (throwOnNotFound)
                throw new KeyNotFoundException("No add-in registers the tree path " + path);
            return null;
        }

        public static List<T> BuildItems<T>(string path, object caller, bool throwOnNotFound = true)
        {
            AddInTreeNode node = GetTreeNode(path, throwOnNotFound);
            return node == null ? new List<T>() : node.BuildChildItems<T>(caller);
        }

        internal static IDoozer GetDoozer(string name)
        {
            lock (nodes)
                return doozers.TryGetValue(name, out Lazy<IDoozer> d) ? d.Value : null;
        }

        internal static IConditionEvaluator GetConditionEvaluator(string name)
        {
            lock (nodes)
                return evaluators.TryGetValue(name, out Lazy<IConditionEvaluator> e) ? e.Value : null;
        }

        sealed class ClassDoozer : IDoozer
        {
            public bool HandleConditions => false;
            public object BuildItem(BuildItemArgs args) => args.Codon.AddIn.CreateObject(args.Codon.Properties["class"]);
        }
    }

    public class AddInTreeNode
    {
        internal readonly List<Codon> codons = new List<Codon>();

        public IReadOnlyList<Codon> Codons => codons;

        /// <summary>Builds the items of the codons that have a doozer; codons whose conditions fail are left out
        /// unless their doozer handles conditions itself.</summary>
        public List<T> BuildChildItems<T>(object caller, IEnumerable<Condition> additionalConditions = null)
        {
            List<T> items = new List<T>();
            foreach (Codon codon in codons)
            {
                IDoozer doozer = AddInTree.GetDoozer(codon.Name);
                // A codon with no doozer is skipped silently here; in ICSharpCode.Core, building
                // it fails with an exception that names the missing doozer.
                if (doozer == null)
                    continue;
                Condition[] conditions = codon.Conditions.Concat(additionalConditions ?? Enumerable.Empty<Condition>()).ToArray();
                // A failed condition always leaves the codon out in this stub, which ignores the
                // condition's action attribute; ICSharpCode.Core can also keep the item but
                // disable it, or build it anyway.
                if (!doozer.HandleConditions && !conditions.All(c => c.IsValid(caller)))
                    continue;
                if (doozer.BuildItem(new BuildItemArgs(codon)) is T item)
                    items.Add(item);
            }
            return items;
        }
    }

    /// <summary>One loaded manifest; creates objects from the assemblies it imports (host classes from the host's own assembly).</summary>
    public class AddIn
    {
        internal readonly List<string> Imports = new List<string>();

        internal AddIn(string name, string fileName)
        {
            Name = name;
            FileName = fileName;
        }

        public string Name { get; }
        public string FileName { get; }

        IEnumerable<Assembly> ImportedAssemblies()
        {
            foreach (string import in Imports.Where(i => !string.IsNullOrEmpty(i)))
            {
                string name = Path.GetFileNameWithoutExtension(import);
                Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
                string file = Path.Combine(Path.GetDirectoryName(FileName), import);
                if (loaded == null && File.Exists(file))
                    loaded = Assembly.LoadFrom(file);
                if (loaded != null)
                    yield return loaded;
            }
        }

        public Type FindType(string className)
        {
            if (string.IsNullOrEmpty(className))
                return null;
            return ImportedAssemblies().Append(typeof(AddIn).Assembly)
                .Select(a => a.GetType(className, false)).FirstOrDefault(t => t != null);
        }

        /// <summary>Creates an instance (public or not) of the class, or null when no assembly holds it.</summary>
        public object CreateObject(string className)
        {
            Type type = FindType(className);
            return type == null ? null : Activator.CreateInstance(type, true);
        }
    }

    public class Codon
    {
        public Codon(AddIn addIn, string name, Properties properties, Condition[] conditions)
        {
            AddIn = addIn;
            Name = name;
            Properties = properties;
            Conditions = conditions;
        }

        public AddIn AddIn { get; }
        /// <summary>The element name, which names the doozer.</summary>
        public string Name { get; }
        public string Id => Properties["id"];
        public Properties Properties { get; }
        public Condition[] Conditions { get; }
        public object BuildItem()
        {
            IDoozer doozer = AddInTree.GetDoozer(Name) ?? throw new InvalidOperationException("No doozer named " + Name);
            return doozer.BuildItem(new BuildItemArgs(this));
        }
    }

    /// <summary>The attributes of a codon or condition; a missing key gives null.</summary>
    public class Properties
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string this[string key]
        {
            get => values.TryGetValue(key, out string v) ? v : null;
            set => values[key] = value;
        }
    }

    public interface IDoozer
    {
        bool HandleConditions { get; }
        object BuildItem(BuildItemArgs args);
    }

    public class BuildItemArgs
    {
        public BuildItemArgs(Codon codon)
        {
            Codon = codon;
        }

        public Codon Codon { get; }
    }

    public interface IConditionEvaluator
    {
        bool IsValid(object owner, Condition condition);
    }

    /// <summary>A named condition; it is evaluated by the condition evaluator a manifest declares under that name.</summary>
    public class Condition
    {
        public Condition(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsValid(object owner)
        {
            IConditionEvaluator evaluator = AddInTree.GetConditionEvaluator(Name)
                ?? throw new InvalidOperationException("No condition evaluator named " + Name);
            return evaluator.IsValid(owner, this);
        }
    }

    public abstract class AbstractCommand
    {
        public abstract void Run();
    }

    public abstract class AbstractMenuCommand : AbstractCommand
    {
    }

    public static class PropertyService
    {
        /// <summary>Where the host keeps its settings files; a folder under the user's config folder unless set.</summary>
        public static string ConfigDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "UttHost");
    }
}

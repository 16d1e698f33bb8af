// Stand-in for the ALM server behind Mercury.TD.Client.Ota.QC9: a connection opens a project read from an XML
// file (stubs/alm-project.xml) into memory; factories really filter, version control really checks out and in.
// The setting ALM_SERVERS ("url=file;url=file", files relative to the program's folder) says which file serves
// which server URL; without it http://localhost:8080/qcbin is served from alm-project.xml. Login accepts the user.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Mercury.TD.Client.Ota.QC9
{
    public class List : IList
    {
        readonly List<object> items;

        public List(IEnumerable items) { this.items = items.Cast<object>().ToList(); }

        public int Count => items.Count;
        public object this[int index] => items[index - 1];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class TDConnection : ITDConnection4
    {
        /// <summary>Server URL (without trailing '/', any case) to project file.</summary>
        static IDictionary<string, string> Servers { get; } = ReadServers();

        XElement server;
        AlmProject project;

        static Dictionary<string, string> ReadServers()
        {
            var servers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string setting = Environment.GetEnvironmentVariable("ALM_SERVERS") ?? "http://localhost:8080/qcbin=alm-project.xml";
            foreach (string[] pair in setting.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)))
                servers[pair[0].Trim().TrimEnd('/')] = Path.GetFullPath(pair[1].Trim(), AppContext.BaseDirectory);
            return servers;
        }

        string User { get; set; }
        public bool ProjectConnected => project != null;
        public string ServerVersion => (string)server?.Attribute("version");

        AlmProject Project => project ?? throw new InvalidOperationException("Not connected to an ALM project.");
        public ITestFactory TestFactory => Project.Tests;
        public object ComponentFolderFactory => Project;
        public ITreeManager TreeManager => Project;
        public object QCResourceFolderFactory => Project.ResourceFolders;

        public void InitConnection(string serverUrl)
        {
            if (string.IsNullOrWhiteSpace(serverUrl) || !Servers.TryGetValue(serverUrl.Trim().TrimEnd('/'), out string file))
                throw new InvalidOperationException("Cannot connect to the ALM server at " + serverUrl + ".");
            server = XDocument.Load(file).Root;
        }

        /// <summary>
        /// The password is ignored in this stub, unlike ALM, which rejects a login whose password
        /// does not match.
        /// </summary>
        public void Login(string userName, string password)
        {
            if (server == null || string.IsNullOrWhiteSpace(userName))
                throw new InvalidOperationException("Cannot log in: no server connection or no user name.");
            User = userName;
        }

        public void Connect(string domainName, string projectName)
        {
            XElement element = User == null ? null : server.Elements("domain").Where(d => Is(d, domainName))
                .Elements("project").FirstOrDefault(p => Is(p, projectName));
            if (element == null)
                throw new InvalidOperationException("Cannot connect to the ALM project " + domainName + "." + projectName + ".");
            project = new AlmProject(element, () => User);
        }

        public void Disconnect()
        {
            project = null;
            User = null;
            server = null;
        }

        static bool Is(XElement e, string name) => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>One project: the subject tree with tests and attachments, component folders, resource folders.</summary>
    sealed class AlmProject : IComponentFolderFactory, ITreeManager
    {
        readonly Func<string> user;
        readonly List<Entity> tests = new List<Entity>();
        readonly List<Entity> resourceFolders = new List<Entity>();
        readonly Dictionary<string, SubjectFolder> subjects = new Dictionary<string, SubjectFolder>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, ComponentFolder> componentFolders = new Dictionary<string, ComponentFolder>(StringComparer.OrdinalIgnoreCase);
        int nextId = 1000;

        public AlmProject(XElement project, Func<string> user)
        {
            this.user = user;
            Tests = new Factory(tests);
            ResourceFolders = new Factory(resourceFolders);
            foreach (XElement e in project.Elements("subject"))
                ReadSubject(e, null);
            foreach (XElement e in project.Elements("components"))
                ReadComponents(e, null);
            foreach (XElement e in project.Elements("resources"))
                ResourceFolders.Root = ReadResources(e, null);
        }

        public Factory Tests { get; }
        public Factory ResourceFolders { get; }

        static string Name(XElement e) => (string)e.Attribute("name");
        int Id(XElement e) => (int?)e.Attribute("id") ?? nextId++;
        VersionHistory History(XElement e) => new VersionHistory(e, user);
        Attachment NewAttachment(XElement e) => new Attachment(Id(e), Name(e), (string)e.Attribute("type") ?? "File");

        void ReadSubject(XElement e, string parentPath)
        {
            var folder = new SubjectFolder(parentPath == null ? Name(e) : parentPath + "\\" + Name(e));
            subjects[folder.Path] = folder;
            folder.AttachmentList.AddRange(e.Elements("attachment").Select(NewAttachment));
            foreach (XElement t in e.Elements("test"))
            {
                var test = new Test(Id(t), Name(t), folder, History(t));
                test.AttachmentList.AddRange(t.Elements("attachment").Select(NewAttachment));
                tests.Add(test);
            }
            foreach (XElement f in e.Elements("folder"))
                ReadSubject(f, folder.Path);
        }

        void ReadComponents(XElement e, ComponentFolder parent)
        {
            var folder = new ComponentFolder(nextId++, parent == null ? Name(e) : parent.Path + "\\" + Name(e));
            componentFolders[folder.Path] = folder;
            foreach (XElement c in e.Elements("component"))
                folder.Components.Add(new Component(Id(c), Name(c), folder, (string)c.Attribute("obsolete") ?? "N", History(c)));
            foreach (XElement f in e.Elements("folder"))
                ReadComponents(f, folder);
        }

        ResourceFolder ReadResources(XElement e, ResourceFolder parent)
        {
            var folder = new ResourceFolder(nextId++, Name(e), parent);
            resourceFolders.Add(folder);
            parent?.Children.Add(folder);
            foreach (XElement r in e.Elements("resource"))
                folder.Children.Add(new Resource(Id(r), Name(r), folder, History(r)));
            foreach (XElement f in e.Elements("folder"))
                ReadResources(f, folder);
            return folder;
        }

        public object FolderByPath(string path) => componentFolders.TryGetValue(path ?? "", out ComponentFolder f) ? f : null;
        public object get_NodeByPath(string path) => subjects.TryGetValue(path ?? "", out SubjectFolder s) ? s : null;
    }

    sealed class Factory : ITestFactory, IAttachmentFactory, IComponentFactory, IQCResourceFolderFactory
    {
        readonly IEnumerable<Entity> items;

        public Factory(IEnumerable<Entity> items) { this.items = items; }

        public object Root { get; set; }
        public object Filter => new TDFilter(this);

        public IList NewList(string filter)
        {
            string[][] conditions = (filter ?? "").Replace("[force_refresh]", "").Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split('=', 2)).Where(c => c[1].Length > 0).ToArray();
            return new List(items.Where(item => conditions.All(c => TDFilter.Matches(item[c[0]], c[1]))));
        }
    }

    sealed class TDFilter : ITDFilter
    {
        readonly Factory factory;
        readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        public TDFilter(Factory factory) { this.factory = factory; }

        public string this[string fieldName]
        {
            set => fields[fieldName] = value ?? "";
        }

        public string Text => string.Join("\n", fields.Select(f => f.Key + "=" + f.Value));
        public void set_Filter(string fieldName, string value) => this[fieldName] = value;
        public IList NewList() => factory.NewList(Text);

        /// <summary>^path^ matches that folder and its subfolders; otherwise a value, optionally quoted, with * wildcards;
        /// in an unquoted value " Or " separates alternatives.</summary>
        public static bool Matches(object field, string condition)
        {
            string value = field is ISubjectNode node ? node.Path : Convert.ToString(field, CultureInfo.InvariantCulture) ?? "";
            if (condition.Length > 1 && condition[0] == '^' && condition[^1] == '^')
            {
                string folder = condition[1..^1];
                return value.Equals(folder, StringComparison.OrdinalIgnoreCase) || value.StartsWith(folder + "\\", StringComparison.OrdinalIgnoreCase);
            }
            if (condition.Length > 1 && (condition[0] == '"' || condition[0] == '\'') && condition[^1] == condition[0])
                condition = condition[1..^1];
            else if (Regex.IsMatch(condition, " or ", RegexOptions.IgnoreCase))
                return Regex.Split(condition, " or ", RegexOptions.IgnoreCase).Any(part => Matches(field, part));
            return Regex.IsMatch(value, "^" + Regex.Escape(condition).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }

    class Entity : IBaseField
    {
        public readonly Dictionary<string, object> Fields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public Entity(int id) { ID = id; }

        public object ID { get; }
        public object this[string fieldName] => Fields.TryGetValue(fieldName, out object v) ? v : null;
    }

    sealed class SubjectFolder : ISubjectNode2
    {
        public readonly List<Entity> AttachmentList = new List<Entity>();

        public SubjectFolder(string path) { Path = path; }

        public string Path { get; }
        public object Attachments => new Factory(AttachmentList);
    }

    sealed class Test : Entity, ITest
    {
        public readonly List<Entity> AttachmentList = new List<Entity>();

        public Test(int id, string name, SubjectFolder folder, VersionHistory vcs) : base(id)
        {
            Name = name;
            VCS = vcs;
            Fields["TS_TEST_ID"] = id;
            Fields["TS_NAME"] = name;
            Fields["TS_SUBJECT"] = folder;
        }

        public string Name { get; }
        public object Attachments => new Factory(AttachmentList);
        public object VCS { get; }
    }

    sealed class Attachment : Entity, IAttachment
    {
        public Attachment(int id, string name, string type) : base(id)
        {
            Fields["CR_REFERENCE"] = name;
            Fields["CR_REF_TYPE"] = type;
        }

        public string get_Name(int viewFormat) => (string)Fields["CR_REFERENCE"];
    }

    sealed class ComponentFolder : Entity, IComponentFolder
    {
        public readonly List<Entity> Components = new List<Entity>();

        public ComponentFolder(int id, string path) : base(id) { Path = path; }

        public string Path { get; }
        public object ComponentFactory => new Factory(Components);
    }

    sealed class Component : Entity, IComponent, IVersionedEntity
    {
        readonly VersionHistory history;

        public Component(int id, string name, ComponentFolder folder, string obsolete, VersionHistory history) : base(id)
        {
            Folder = folder;
            this.history = history;
            Fields["CO_NAME"] = name;
            Fields["CO_FOLDER_ID"] = folder.ID;
            Fields["CO_IS_OBSOLETE"] = obsolete;
        }

        public object Folder { get; }
        public object VC => history;
        public object VersionData => history.Current();
    }

    sealed class ResourceFolder : Entity, IQCResourceFolder
    {
        public readonly List<ISysTreeNode> Children = new List<ISysTreeNode>();

        public ResourceFolder(int id, string name, ResourceFolder parent) : base(id)
        {
            Name = name;
            ParentId = parent == null ? 0 : (int)parent.ID;
            Path = parent == null ? name : parent.Path + "\\" + name;
            Fields["RFO_ID"] = id;
            Fields["RFO_NAME"] = name;
        }

        public string Name { get; }
        public int ParentId { get; }
        public string Path { get; }
        public int Count => Children.Count;
        public SysTreeNodeChildren Child => new SysTreeNodeChildren(Children);
    }

    sealed class Resource : Entity, IQCResource, ISysTreeNode, IVersionedEntity
    {
        readonly VersionHistory history;

        public Resource(int id, string name, ResourceFolder folder, VersionHistory history) : base(id)
        {
            Name = name;
            ParentId = (int)folder.ID;
            this.history = history;
        }

        public string Name { get; }
        public int ParentId { get; }
        public int Count => 0;
        public SysTreeNodeChildren Child => new SysTreeNodeChildren(new ISysTreeNode[0]);
        public object VC => history;
        public object VersionData => history.Current();
    }

    /// <summary>The versions of one item and its pending check-out (by the logged-in user).</summary>
    sealed class VersionHistory : IVCS2, IVersionControl
    {
        readonly Func<string> user;
        readonly List<VersionItem> versions = new List<VersionItem>();
        VersionItem checkout;

        public VersionHistory(XElement item, Func<string> user)
        {
            this.user = user;
            versions.AddRange(item.Elements("version").Select(v => Item(v, (string)v.Attribute("number"))));
            XElement c = item.Element("checkout");
            if (c != null)
                checkout = Item(c, CurrentVersion);
        }

        static VersionItem Item(XElement e, string number) =>
            new VersionItem(number, (string)e.Attribute("date"), (string)e.Attribute("comment") ?? "", (string)e.Attribute("user"));
        static string Now => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        static DateTime Date(VersionItem v) => DateTime.Parse(v.Date, CultureInfo.InvariantCulture);

        public string CurrentVersion => versions.Count == 0 ? "0" : versions[^1].Version;
        public IList VersionsEx => new List(versions);
        public object CheckoutInfo => checkout;

        void RequireCheckout()
        {
            if (checkout == null)
                throw new InvalidOperationException("The item is not checked out");
        }

        public void CheckOut(string version, string comment, bool emptyCheckOut, bool noPropagate, bool lockItem)
        {
            if (checkout != null)
                throw new InvalidOperationException("The item is already checked out by " + checkout.User);
            checkout = new VersionItem(version, Now, comment ?? "", user());
        }

        public void CheckIn(string complete, string comment, bool unlock, bool noPropagate)
        {
            RequireCheckout();
            versions.Add(new VersionItem((int.Parse(CurrentVersion) + 1).ToString(), Now, comment ?? "", user()));
            checkout = null;
        }

        public void CheckInAndOverrideLastVersion(string comment)
        {
            RequireCheckout();
            if (versions.Count == 0)
                versions.Add(null);
            versions[^1] = new VersionItem(versions.Count.ToString(), Now, comment ?? "", user());
            checkout = null;
        }

        public void UndoCheckout(bool noPropagate)
        {
            RequireCheckout();
            checkout = null;
        }

        public void CheckIn(string comment) => CheckIn("", comment, true, true);
        public void CheckOut(string comment) => CheckOut(CurrentVersion, comment, false, false, true);
        public void UndoCheckout() => UndoCheckout(false);

        public object Versions() => new List(versions.Select(v => new VersionSnapshot
        {
            VC = this, VersionNumber = int.Parse(v.Version), CheckInDate = Date(v), CheckInComment = v.Comments, CheckedInBy = v.User
        }).Concat(checkout == null ? new VersionSnapshot[0] : new[] { Current() }));

        public VersionSnapshot Current()
        {
            VersionItem last = versions.LastOrDefault();
            return new VersionSnapshot
            {
                VC = this, VersionNumber = int.Parse(CurrentVersion), IsCheckedOut = checkout != null,
                CheckInDate = last == null ? null : Date(last), CheckInComment = last?.Comments, CheckedInBy = last?.User,
                CheckOutDate = checkout == null ? null : Date(checkout), CheckOutComment = checkout?.Comments, CheckedOutBy = checkout?.User ?? ""
            };
        }
    }

    sealed class VersionSnapshot : IVersionedEntity, IVersionData
    {
        public object VC { get; init; }
        public object VersionData => this;
        public int VersionNumber { get; init; }
        public bool IsCheckedOut { get; init; }
        public object CheckInDate { get; init; }
        public object CheckOutDate { get; init; }
        public string CheckInComment { get; init; }
        public string CheckOutComment { get; init; }
        public string CheckedInBy { get; init; }
        public string CheckedOutBy { get; init; }
    }
}

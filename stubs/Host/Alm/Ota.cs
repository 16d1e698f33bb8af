// Stand-in for the ALM server's client API (Mercury.TD.Client.Ota.QC9): the interfaces the ALM connection
// add-in reads. Lists are 1-based. The in-memory project behind them is in AlmProject.cs.
using System.Collections;

namespace Mercury.TD.Client.Ota.QC9
{
    public interface IList : IEnumerable
    {
        int Count { get; }
        /// <summary>1-based.</summary>
        object this[int index] { get; }
    }

    public interface IBaseField
    {
        object ID { get; }
        object this[string fieldName] { get; }
    }

    public interface ITDFilter
    {
        /// <summary>Field condition: a value, "quoted" or 'quoted' literal (* matches any text), or ^folder path^.</summary>
        string this[string fieldName] { set; }
        string Text { get; }
        void set_Filter(string fieldName, string value);
        IList NewList();
    }

    public interface IBaseFactory
    {
        object Filter { get; }
        /// <summary>The items that match a filter's Text (an optional "[force_refresh]" prefix is allowed).</summary>
        IList NewList(string filter);
    }

    public interface ITestFactory : IBaseFactory { }
    public interface IAttachmentFactory : IBaseFactory { }
    public interface IComponentFactory : IBaseFactory { }

    public interface IQCResourceFolderFactory : IBaseFactory
    {
        object Root { get; }
    }

    public interface IComponentFolderFactory
    {
        object FolderByPath(string path);
    }

    public interface ITreeManager
    {
        /// <summary>The subject folder at a path such as Subject\Web, or null.</summary>
        object get_NodeByPath(string path);
    }

    public interface ITDConnection
    {
        ITestFactory TestFactory { get; }
        object ComponentFolderFactory { get; }
        ITreeManager TreeManager { get; }
        bool ProjectConnected { get; }
        string ServerVersion { get; }
        void InitConnection(string serverUrl);
        void Login(string userName, string password);
        void Connect(string domainName, string projectName);
        void Disconnect();
    }

    public interface ITDConnection4 : ITDConnection
    {
        object QCResourceFolderFactory { get; }
    }

    public interface ITest : IBaseField
    {
        string Name { get; }
        object Attachments { get; }
        object VCS { get; }
    }

    public interface IAttachment : IBaseField
    {
        string get_Name(int viewFormat);
    }

    public interface ISubjectNode
    {
        string Path { get; }
    }

    public interface ISubjectNode2 : ISubjectNode
    {
        object Attachments { get; }
    }

    public interface IComponent : IBaseField
    {
        object Folder { get; }
    }

    public interface IComponentFolder : IBaseField
    {
        string Path { get; }
        object ComponentFactory { get; }
    }

    public interface ISysTreeNode
    {
        string Name { get; }
        int Count { get; }
        SysTreeNodeChildren Child { get; }
    }

    /// <summary>The children of a tree node, 1-based.</summary>
    public sealed class SysTreeNodeChildren
    {
        readonly System.Collections.Generic.IList<ISysTreeNode> children;
        internal SysTreeNodeChildren(System.Collections.Generic.IList<ISysTreeNode> children) { this.children = children; }
        public ISysTreeNode this[int index] => children[index - 1];
    }

    public interface IQCResource : IBaseField
    {
        int ParentId { get; }
    }

    public interface IQCResourceFolder : ISysTreeNode
    {
        int ParentId { get; }
        string Path { get; }
    }

    public interface IVersionedEntity
    {
        object VC { get; }
        object VersionData { get; }
    }

    public interface IVersionControl
    {
        void CheckIn(string comment);
        void CheckOut(string comment);
        void UndoCheckout();
        /// <summary>An IList of IVersionedEntity, one per version, then the pending check-out if any.</summary>
        object Versions();
    }

    public interface IVersionData
    {
        int VersionNumber { get; }
        bool IsCheckedOut { get; }
        object CheckInDate { get; }
        object CheckOutDate { get; }
        string CheckInComment { get; }
        string CheckOutComment { get; }
        string CheckedInBy { get; }
        string CheckedOutBy { get; }
    }

    /// <summary>Version control of a test.</summary>
    public interface IVCS2
    {
        string CurrentVersion { get; }
        /// <summary>The checked-in versions (IVersionItem).</summary>
        IList VersionsEx { get; }
        /// <summary>The pending check-out (a VersionItem), or null.</summary>
        object CheckoutInfo { get; }
        void CheckOut(string version, string comment, bool emptyCheckOut, bool noPropagate, bool lockItem);
        void CheckIn(string complete, string comment, bool unlock, bool noPropagate);
        void CheckInAndOverrideLastVersion(string comment);
        void UndoCheckout(bool noPropagate);
    }

    public interface IVersionItem
    {
        string Version { get; }
        /// <summary>yyyy-MM-dd HH:mm:ss</summary>
        string Date { get; }
        string Comments { get; }
        string User { get; }
    }

    public class VersionItem : IVersionItem
    {
        public VersionItem(string version, string date, string comments, string user)
        {
            Version = version;
            Date = date;
            Comments = comments;
            User = user;
        }

        public string Version { get; }
        public string Date { get; }
        public string Comments { get; }
        public string User { get; }
    }
}

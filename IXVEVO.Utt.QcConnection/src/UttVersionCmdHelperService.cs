/*
 * Provides a single registered service that finds version-command helpers declared under a fixed
 * add-in tree path. Each lookup builds the descriptors again from that tree node, and nothing is
 * kept between calls. GetVersionCommandHelper returns the helper whose descriptor carries the
 * requested script type name.
 */
namespace IXVEVO.Utt.QcConnection
{
    using System.Collections.Generic;
    using System.Linq;
    using IXVEVO.Utt.UttCore;
    using ICSharpCode.Core;

    /// <summary>
    /// The Centralize definitions of the VersionCommandHelpers
    /// </summary>
    public class UttVersionCmdHelperService : UttBaseService
    {
        #region Public Fields

        /// <summary>
        /// The C# path defined in the sharp develop framework file (AddInTree.xml)
        /// </summary>
        public const string AddInVesrionCommandHelpersPath = "/Utt/ALMIntegration/VersionCommandHelpers";

        #endregion Public Fields

        #region Private Constructors

        /// <summary>
        /// The constructor is private, so code outside the class gets the service through Instance.
        /// </summary>
        private UttVersionCmdHelperService() { }

        private static object syncLock = new object();

        /// <summary>
        /// The single instance of the service
        /// </summary>
        public static UttVersionCmdHelperService Instance
        {
            get
            {
                UttVersionCmdHelperService instance = GetService<UttVersionCmdHelperService>();

                if (instance == null)
                {
                    // Double-checked lock: the registry is queried again inside the lock, so two
                    // threads that both saw null still register the service only once.
                    lock (syncLock)
                    {
                        instance = GetService<UttVersionCmdHelperService>();
                        if (instance == null)
                        {
                            RegisterService(typeof(UttVersionCmdHelperService));
                            instance = GetService<UttVersionCmdHelperService>();
                        }
                    }
                }

                return instance;
            }
        }
        #endregion Private Constructors

        #region Public Methods

        /// <summary>
        /// Get all descriptors
        /// </summary>
        /// <returns>an iList of UttVersionCmdHelperDescriptor</returns>
        public IList<UttVersionCmdHelperDescriptor> GetAllVersionCommandHelperDescriptors()
        {
            IList<UttVersionCmdHelperDescriptor> descriptorsAsList = null;
            // When the node comes back null the result stays null rather than an empty list, so
            // callers must handle null.
            AddInTreeNode treeNode = AddInTree.GetTreeNode(AddInVesrionCommandHelpersPath, true);

            if (treeNode != null)
            {
                descriptorsAsList = treeNode.BuildChildItems<UttVersionCmdHelperDescriptor>(null, null);
            }

            return descriptorsAsList;
        }

        /// <summary>
        /// Get the appropiate Helper for a given scriptTypeCommand
        /// </summary>
        /// <param name="scriptTypeName">the scriptTypeCommand</param>
        /// <returns>The helper registered for the given script type, or null</returns>
        public IUttVersionCommandHelper GetVersionCommandHelper(string scriptTypeName)
        {
            IUttVersionCommandHelper helper = null;
            IList<UttVersionCmdHelperDescriptor> descriptorsAsList = null;
            AddInTreeNode treeNode = AddInTree.GetTreeNode(AddInVesrionCommandHelpersPath, true);

            if (treeNode != null)
            {
                descriptorsAsList = treeNode.BuildChildItems<UttVersionCmdHelperDescriptor>(null, null);

                if (descriptorsAsList != null)
                {
                    // The match is exact and case-sensitive, and the first matching descriptor
                    // wins. Its CommandHelper can itself be null when the class it names did not
                    // produce an IUttVersionCommandHelper.
                    helper = descriptorsAsList.Where(descriptor => descriptor.ScriptTypeName == scriptTypeName)
                                            .Select(descriptor => descriptor.CommandHelper)
                                            .FirstOrDefault();
                }
            }

            // Null when the tree node is absent or no descriptor matches.
            return helper;
        }

        #endregion Public Methods
    }
}

namespace IXVEVO.Utt.QcConnection
{
    using System.Linq;
    using IXVEVO.Utt.UttCore;
    using ICSharpCode.Core;

    /// <summary>
    /// Holds information about versions command (type, script type name and etc.)
    /// </summary>
    public class UttVersionCmdHelperDescriptor
    {
        #region Private Fields

        private readonly Codon codon;
        /// <summary>
        /// Set once in the constructor and only read after that.
        /// </summary>
        private IUttVersionCommandHelper commandHelper;
        private readonly string id;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Create a version helper descriptor
        /// </summary>
        public UttVersionCmdHelperDescriptor(Codon codonToSet)
        {
            codon = codonToSet;
            id = codon.Id;

            if (codon != null)
            {
                // The helper is created once per descriptor. If the configured class does not
                // implement IUttVersionCommandHelper, the cast yields null and CommandHelper
                // returns null.
                commandHelper = codon.AddIn.CreateObject(codon.Properties["class"]) as IUttVersionCommandHelper;
            }
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// The actual helper
        /// </summary>
        public IUttVersionCommandHelper CommandHelper
        {
            get { return commandHelper; }
        }

        /// <summary>
        /// The class name property of an external version command helper
        /// </summary>
        public string ClassName
        {
            // Read from the codon on every call and never cached.
            get { return codon.Properties["class"]; }
        }

        /// <summary>
        /// The script type name property of an external version command helper
        /// </summary>
        public string ScriptTypeName
        {
            // Matched exactly, by ordinal and case-sensitive comparison, against the script type
            // name passed to GetVersionCommandHelper.
            get { return codon.Properties["scriptType"]; }
        }

        #endregion Public Properties
    }

    /// <summary>
    /// External version-command-helper doozer which reads all version-command-helper descriptors from the add-in tree and maps them to scripts
    /// </summary>
    public class UttVersionCmdHelperDoozer : IDoozer
    {
        #region Public Constructors

        /// <summary>
        ///     Creats a version-command-helper doozer
        /// </summary>
        public UttVersionCmdHelperDoozer()
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Build the version command doozer
        /// </summary>
        /// <param name="args">the args</param>
        public object BuildItem(BuildItemArgs args)
        {
            // Every build creates a new descriptor, and with it a new helper instance.
            return new UttVersionCmdHelperDescriptor(args.Codon);
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// the handle conditions property
        /// </summary>
        public bool HandleConditions
        {
            // False leaves condition evaluation to the add-in tree. Items whose conditions fail
            // are skipped before BuildItem is called.
            get { return false; }
        }
        #endregion Public Properties
    }
}

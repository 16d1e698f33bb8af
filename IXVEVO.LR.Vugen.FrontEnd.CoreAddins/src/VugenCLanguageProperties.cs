using System;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.SharpDevelop.Dom;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    /// <summary>
    /// VuGenC language properties.
    /// </summary>
    internal class VugenCLanguageProperties : LanguageProperties
    {
        private static readonly VugenCLanguageProperties _defaultProperties = new VugenCLanguageProperties();

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VugenCLanguageProperties" /> class.
        /// </summary>
        public VugenCLanguageProperties()
            : base(StringComparer.Ordinal)
        {
        }

        #endregion

        /// <summary>
        /// Gets the default.
        /// </summary>
        public static VugenCLanguageProperties Default
        {
            get { return _defaultProperties; }
        }

        /// <summary>
        /// Shows in namespace completion.
        /// </summary>
        /// <param name="c">The c.</param>
        /// <returns></returns>
        public override Boolean ShowInNamespaceCompletion(IClass c)
        {
            // No class is ever listed in namespace completion.
            return false;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override String ToString()
        {
            return "[LanguageProperties: VuGen C Script]";
        }
    }
}

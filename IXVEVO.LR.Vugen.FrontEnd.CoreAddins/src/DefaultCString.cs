/*
 * Immutable ICString that holds a string's text and its DomRegion, both set once in the
 * constructor and exposed through read-only properties.
 */
using ICSharpCode.SharpDevelop.Bookmarks;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Project;
using ICSharpCode.SharpDevelop.Util;
using IXVEVO.LR.VuGen.Dom.VuGenC;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    public class DefaultCString : ICString
    {
        readonly string _stringText;
        private readonly DomRegion _region;

        /// <summary>
        /// Nothing is checked, so a null text is stored as given.
        /// </summary>
        public DefaultCString(string stringText, DomRegion region)
        {
            _stringText = stringText;
            _region = region;
        }

        public string StringText
        {
            get { return _stringText; }
        }

        public DomRegion Region
        {
            get { return _region; }
        }
    }
}

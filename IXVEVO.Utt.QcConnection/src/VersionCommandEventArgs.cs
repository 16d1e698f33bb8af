/*
 * Event data holding a versioned item and comment text; both properties are set only through the
 * constructor.
 */
using Mercury.TD.Client.Ota.QC9;

namespace IXVEVO.Utt.QcConnection
{
    public class VersionCommandEventArgs : System.EventArgs
    {
        public IBaseField VersionedItem { get; private set; }
        public string Comments { get; private set; }

        public VersionCommandEventArgs(IBaseField item, string comments)
        {
            VersionedItem = item;
            Comments = comments;

        }
    }
}

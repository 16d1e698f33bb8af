/*
 * Plain data record for one entity version, filled by AlmVersionedEntityWrapper.Versions; Version
 * 0 with IsCheckedOut marks a test's open checkout.
 */
namespace IXVEVO.Utt.QcConnection
{
    using System;
    public class AlmVersionInfo
    {
        #region Public Properties

        public int Version { get; set; }
        public bool IsCheckedOut { get; set; }
        public string HandledBy { get; set; }
        public string Comment { get; set; }
        public DateTime Date { get; set; }

        #endregion Public Properties
    }
}

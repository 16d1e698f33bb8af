/*
 * Gives one check-in, check-out, undo and version-listing interface over an OTA entity, picking
 * the path by the entity's runtime type. Entities that implement ITest go through the IVCS2 object
 * from their VCS property. Every other entity is cast to IVersionedEntity and handled through its
 * VC and VersionData objects. The private cast properties are evaluated again on each access, so
 * nothing is cached and Entity can be replaced at any time. Versions and the status properties
 * read from those objects on every call.
 */
namespace IXVEVO.Utt.QcConnection
{
    using System;
    using System.Collections.Generic;
    using Mercury.TD.Client.Ota.QC9;
    using IXVEVO.Utt.UttResources;
    using IXVEVO.Utt.Common.Exceptions;

    /// <summary>
    /// A version control wrapper class to give us a uniform interface between different entity types version control
    /// </summary>
    public class AlmVersionedEntityWrapper
    {
        #region Public Constructors

        /// <summary>
        /// A default constructor for a version control wrapper
        /// </summary>
        /// <param name="entity">The entity to wrap</param>
        public AlmVersionedEntityWrapper(IBaseField entity)
        {
            // A null entity is accepted here; it fails only later, with a NullReferenceException
            // on the non-test paths.
            Entity = entity;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// The entity we are wrapping for VC
        /// </summary>
        public IBaseField Entity { get; set; }

        #endregion Public Properties

        #region Private Properties

        /// <summary>
        /// The cast runs on every read; an entity that implements neither ITest nor
        /// IVersionedEntity throws InvalidCastException on the non-test paths.
        /// </summary>
        private IVersionedEntity VersionedEntity
        {
            get
            {
                return (IVersionedEntity)Entity;
            }
        }

        private IVersionControl VersionControl
        {
            get
            {
                // VC is cast to IVersionControl; it is used only for entities that are not tests.
                return (IVersionControl)VersionedEntity.VC;
            }
        }

        private IVersionData VersionData
        {
            get
            {
                // Source of the current version number, checkout state and comments for entities
                // that are not tests.
                return (IVersionData)VersionedEntity.VersionData;
            }
        }

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// Performs a check-in
        /// </summary>
        public void CheckIn(string comment, bool overrideLastVersion)
        {
            // Other entities go through IVersionControl.CheckIn, which takes only the comment, so
            // overrideLastVersion has no effect for them.
            if (Entity is ITest)
            {
                CheckInTest(comment, overrideLastVersion);
            }
            else
            {
                VersionControl.CheckIn(comment);
            }
        }

        /// <summary>
        /// Passes false, so a test takes the regular CheckIn path rather than overriding its last
        /// version.
        /// </summary>
        public void CheckIn(string comment)
        {
            CheckIn(comment, false);
        }

        /// <summary>
        /// Check-in of tests require slightly different method
        /// </summary>
        private void CheckInTest(string comment, bool overrideLastVersion)
        {
            if (overrideLastVersion)
            {
                // The return keeps the regular CheckIn below from also running after the
                // overriding check-in.
                TestVersionControl.CheckInAndOverrideLastVersion(comment);
                return;
            }
            //CheckIn(Complete, Comment, Unlock, VCNoPropogate)
            TestVersionControl.CheckIn("", comment, true, true);
        }

        /// <summary>
        /// Check-out of tests require slightly different method
        /// </summary>
        private void CheckOutTest(string comment)
        {            
            //CheckOut(VersionNumber, Comment, EmptyCheckOut, VCNoPropogate, Lock)
            var tvc = TestVersionControl;
            // Checks out the version the test is currently at, as a full (not empty) checkout with
            // VCNoPropogate false and the lock set.
            tvc.CheckOut(tvc.CurrentVersion, comment, false, false, true);
        }

        /// <summary>
        /// Performs a check-out
        /// </summary>
        public void CheckOut(string comment)
        {
            if (Entity is ITest)
            {
                CheckOutTest(comment);
            }
            else
            {
                VersionControl.CheckOut(comment);
            }
        }

        /// <summary>
        /// Performs a undo check-out
        /// </summary>
        public void UndoCheckout()
        {
            if (Entity is ITest)
            {
                UndoCheckoutTest();
            }
            else
            {
                VersionControl.UndoCheckout();
            }
        }

        /// <summary>
        /// Undo-checkout of tests require slightly different method
        /// </summary>
        private void UndoCheckoutTest()
        {
            TestVersionControl.UndoCheckout(false);
        }

        /// <summary>
        /// List the versions of the wrapped entity
        /// </summary>
        /// <returns>a list containing ALM version info</returns>
        public List<AlmVersionInfo> Versions()
        {
            // For tests, the result holds the checked-in versions in VersionsEx order, then the
            // open checkout if any. For other entities it follows the order Versions() returns.
            var versions = new List<AlmVersionInfo>();

            if (Entity is ITest)
            {
                bool isCheckOut = false;
                IVersionItem checkOutInfo = null;
                var rawVersions = GetTestVersions(ref isCheckOut, ref checkOutInfo);
                foreach (IVersionItem item in rawVersions)
                {
                    // int.Parse and DateTime.Parse throw FormatException when the item's Version
                    // or Date text can't be parsed, which aborts the whole listing.
                    var version = new AlmVersionInfo { Version = int.Parse(item.Version) };
                    version.Date = DateTime.Parse(item.Date);
                    version.Comment = item.Comments;
                    version.HandledBy = item.User;

                    versions.Add(version);
                }

                if (isCheckOut)
                {
                    // The open checkout has no version number of its own, so it is listed as
                    // Version 0 with IsCheckedOut set. checkOutInfo is non-null here because
                    // IsTestCheckedOut only reports true after storing an item.
                    var version = new AlmVersionInfo { Version = 0 };
                    version.Date = DateTime.Parse(checkOutInfo.Date);
                    version.Comment = checkOutInfo.Comments;
                    version.IsCheckedOut = true;
                    version.HandledBy = checkOutInfo.User;

                    versions.Add(version);
                }
            }
            else
            {
                // Each element is an IVersionedEntity whose VersionData describes that one
                // version.
                foreach (IVersionedEntity versioned in (IList)VersionControl.Versions())
                {
                    IVersionData data = (IVersionData)versioned.VersionData;

                    var version = new AlmVersionInfo { Version = data.VersionNumber, IsCheckedOut = data.IsCheckedOut };
                    // Date, comment and user come from the checkout fields when the version is
                    // checked out and from the check-in fields otherwise; the date is unboxed to
                    // DateTime.
                    version.Date = (DateTime)(data.IsCheckedOut ? data.CheckOutDate : data.CheckInDate);
                    version.Comment = data.IsCheckedOut ? data.CheckOutComment : data.CheckInComment;
                    version.HandledBy = data.IsCheckedOut ? data.CheckedOutBy : data.CheckedInBy;

                    versions.Add(version);
                }
            }

            return versions;
        }

        /// <summary>
        /// Returns false and leaves resCheckOutInfo untouched when versionControl is null.
        /// Otherwise it resets the item to null and fills it only when a real checkout is found.
        /// </summary>
        private bool IsTestCheckedOut(IVCS2 versionControl, ref IVersionItem resCheckOutInfo)
        {
            if (versionControl == null)
            {
                return false;
            }

            bool isCheckout = false;
            resCheckOutInfo = null;
            // CheckoutInfo counts as a checkout only if it is a VersionItem with a non-empty User;
            // a missing item or an empty user means the test is not checked out.
            VersionItem checkoutInfo = versionControl.CheckoutInfo as VersionItem;
            if (checkoutInfo != null && !string.IsNullOrEmpty(checkoutInfo.User))
            {
                isCheckout = true;
                resCheckOutInfo = checkoutInfo;
            }
            return isCheckout;
        }

        /// <summary>
        /// Yields null for entities that are not tests, and every caller checks Entity is ITest
        /// first. Any failure while reading VCS or casting it is rethrown as a UttException with
        /// the no-version-control-support message, with the original kept as the inner exception.
        /// </summary>
        private IVCS2 TestVersionControl
        {
            get
            {
                try
                {
                    if (Entity is ITest)
                    {
                        var tst = (ITest)Entity;
                        return (IVCS2)tst.VCS;
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    throw new UttException(AlmIntegration.Utt_AlmIntegration_VersionControl_NoVersionControlSupport, IXVEVO.Utt.Common.ExceptionFormatter.Format(AlmIntegration.Utt_AlmIntegration_VersionControl_NoVersionControlSupport), ex);
                }
            }
        }

        private List<IVersionItem> GetTestVersions(ref bool isCheckOut, ref IVersionItem checkoutVersionItem)
        {
            IVCS2 tvc = TestVersionControl;
            List<IVersionItem> versionItems = new List<IVersionItem>();
            // VersionsEx is copied into a List so the caller gets a typed list of its own.
            foreach (IVersionItem versionItem in tvc.VersionsEx)
            {
                versionItems.Add(versionItem);
            }

            // VersionItem can look at public variable of IVCS2
            isCheckOut = IsTestCheckedOut(tvc, ref checkoutVersionItem);

            return versionItems;
        }

        /// <summary>
        /// For tests, checked out means CheckoutInfo carries a user; for other entities the value
        /// is VersionData.IsCheckedOut.
        /// </summary>
        public bool IsCheckedOut
        {
            get
            {
                if (Entity is ITest)
                {
                    IVersionItem res = null;
                    return IsTestCheckedOut(TestVersionControl, ref res);
                }

                return VersionData.IsCheckedOut;
            }
        }

        public string CurrentVersion
        {
            get
            {
                if (Entity is ITest)
                {
                    // Returned as the raw text from IVCS2 with no parsing; CurrentVersionNum is
                    // the numeric form.
                    return TestVersionControl.CurrentVersion;
                }

                return VersionData.VersionNumber.ToString();
            }
        }

        /// <summary>
        /// Gets an int representation of the current version
        /// </summary>
        public int CurrentVersionNum
        {
            get
            {
                if (Entity is ITest)
                {
                    string currVersion = TestVersionControl.CurrentVersion;
                    int currVersionNum;
                    // Non-numeric text falls back to Constants.WrongVersionNumber (-1). For
                    // example, "3" gives 3 and an empty string gives -1.
                    if (int.TryParse(currVersion, out currVersionNum))
                    {
                        return currVersionNum;
                    }

                    return Constants.WrongVersionNumber;
                }

                return VersionData.VersionNumber;
            }
        }

        public string CheckedOutBy
        {
            get
            {
                if (Entity is ITest)
                {
                    IVersionItem checkout = null;
                    // The return value is ignored; only the out item matters. It stays null when
                    // no user holds the checkout, and that gives an empty string.
                    IsTestCheckedOut(TestVersionControl, ref checkout);
                    return checkout != null ? checkout.User : string.Empty;
                }

                return VersionData.CheckedOutBy;
            }
        }


        /// <summary>
        /// Reads VersionData for every entity, so Entity must be castable to IVersionedEntity even
        /// when it is a test.
        /// </summary>
        public string CheckedOutComment
        {
            get
            {
                return VersionData.CheckOutComment;
            }
        }

        /// <summary>
        /// Has the same IVersionedEntity requirement as CheckedOutComment.
        /// </summary>
        public string CheckedInComment
        {
            get
            {
                return VersionData.CheckInComment;
            }
        }



        /// <summary>
        /// Needed because of a bug in QC - when check out is undone on the first version with comment "created new version"
        /// it appears in the list of versions even though it wasn't there before, and its position of version if '1'.
        /// Need to remove it from the list.
        /// </summary>
        public bool IsFirstVersion()
        {
            if (Entity is ITest)
            {
                var versions = TestVersionControl.VersionsEx;
                // A null list, or any count other than exactly one, means the entity isn't on an
                // auto-created first version.
                if (versions == null || versions.Count != 1)
                {
                    return false;
                }
                // The single entry is read at index 1.
                IVersionItem version = (IVersionItem)versions[1];
                // The comment is compared without regard to case.
                return string.Compare(version.Comments, AlmIntegration.Utt_AlmIntegration_VersionControl_AutoGeneratedFirstVersionComment, true) == 0;
            }

            // Entities that are not tests reuse Versions(), so a checked-out entity is compared
            // using its checkout comment.
            List<AlmVersionInfo> versionsInfo = Versions();
            if (versionsInfo == null || versionsInfo.Count != 1)
            {
                return false;
            }

            return String.Compare(versionsInfo[0].Comment, AlmIntegration.Utt_AlmIntegration_VersionControl_AutoGeneratedFirstVersionComment, true) == 0;
        }

        #endregion Public Methods
    }
}

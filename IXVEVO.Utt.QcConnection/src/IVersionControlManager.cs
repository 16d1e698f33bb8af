/*
 * Version control for an IBaseField: lists its versions, checks it in or out or undoes a
 * check-out, and reports the current version and the checked-out user. Check-in, check-out and
 * undo return success and pass failure text back through an out parameter.
 */
using System.Collections.Generic;
using Mercury.TD.Client.Ota.QC9;
using IXVEVO.Utt.QcConnection;


namespace IXVEVO.Utt.QcConnection
{
    public interface IVersionControlManager
    {
        IEnumerable<AlmVersionInfo> GetItemVersions(IBaseField versionedItem);
        bool CheckIn(IBaseField versionedItem, string comments, out string errString);
        bool CheckIn(IBaseField versionedItem, string comments, bool overrideLastVersion, out string errString);
        bool CheckOut(IBaseField versionedItem, string comments, out string errString);
        bool UnCheckOut(IBaseField versionedItem, out string errString);
        bool IsCheckedOut(IBaseField versionedItem, out string checkedOutBy);
        string GetItemCurrentVersion(IBaseField versionedItem);
        int GetItemCurrentVersionNumber(IBaseField versionedItem);
        bool IsFirstVersion(IBaseField versionedItem);
    }
}

using System;
using System.Collections.Generic;
using Mercury.TD.Client.Ota.QC9;

namespace IXVEVO.Utt.QcConnection
{
    /// <summary>
    /// Thin layer over AlmVersionedEntityWrapper. A new wrapper is built for each call, so no state
    /// is shared between calls.
    /// </summary>
    public class BaseUttVersionControlManager : IVersionControlManager
    {
        public IEnumerable<AlmVersionInfo> GetItemVersions(IBaseField versionedItem)
        {
            AlmVersionedEntityWrapper entityWrapper = new AlmVersionedEntityWrapper(versionedItem);
            return entityWrapper.Versions();
        }

        /// <summary>
        /// Check in the specified version item
        /// </summary>
        /// <param name="versionedItem">item to check in</param>
        /// <param name="comments">check-in comments</param>
        /// <param name="errString">error message</param>
        /// <returns>true if successful, false if not</returns>
        public virtual bool CheckIn(IBaseField versionedItem, string comments, out string errString)
        {
            // Defaults to not overriding the last version.
            return CheckIn(versionedItem, comments, false, out errString);
        }
        
        public virtual bool CheckIn(IBaseField versionedItem, string comments, bool overrideLastVersion, out string errString)
        {
            // Returns success or failure instead of throwing. On failure errString holds the
            // exception message, and on success it is empty.
            errString = String.Empty;
            try
            {
                AlmVersionedEntityWrapper entityWrapper = new AlmVersionedEntityWrapper(versionedItem);
                entityWrapper.CheckIn(comments, overrideLastVersion);
            }
            catch (Exception ex)
            {
                errString = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check out the specified version item
        /// </summary>
        /// <param name="versionedItem">item to check out</param>
        /// <param name="comments">check-out comments</param>
        /// <param name="errString">error message</param>
        /// <returns>true if successful, false if not</returns>
        public virtual bool CheckOut(IBaseField versionedItem, string comments, out string errString)
        {
            // Exceptions are turned into a false result with the message in errString.
            errString = String.Empty;
            try
            {
                AlmVersionedEntityWrapper entityWrapper = new AlmVersionedEntityWrapper(versionedItem);
                entityWrapper.CheckOut(comments);
            }
            catch (Exception ex)
            {
                errString = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Undo check out the specified version item
        /// </summary>
        /// <param name="versionedItem">item</param>
        /// <param name="errString">error message</param>
        /// <returns>true if successful, false if not</returns>
        public virtual bool UnCheckOut(IBaseField versionedItem, out string errString)
        {
            // Exceptions are turned into a false result with the message in errString.
            errString = String.Empty;
            try
            {
                AlmVersionedEntityWrapper entityWrapper = new AlmVersionedEntityWrapper(versionedItem);
                entityWrapper.UndoCheckout();
            }
            catch (Exception ex)
            {
                errString = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check if the specified item is checked out
        /// </summary>
        /// <param name="versionedItem">item to check</param>
        /// <param name="checkedOutBy">if checked-out, then show the id of the user who checked it out</param>
        /// <returns>true whether checked out, false otherwise</returns>
        public virtual bool IsCheckedOut(IBaseField versionedItem, out string checkedOutBy)
        {
            // Unlike the check-in and check-out methods, errors here propagate to the caller.
            // checkedOutBy is only meaningful when the result is true.
            checkedOutBy = String.Empty;
            bool isCheckedOut = false;
            try
            {
                AlmVersionedEntityWrapper entityWrapper = new AlmVersionedEntityWrapper(versionedItem);
                isCheckedOut = entityWrapper.IsCheckedOut;
                checkedOutBy = entityWrapper.CheckedOutBy;
            }
            catch (Exception ex)
            {
                // Rethrowing with "throw ex" resets the stack trace to this method.
                throw ex;
            }
            return isCheckedOut;
        }

        /// <summary>
        /// Get the current VC server version number for the specified item
        /// </summary>
        /// <param name="versionedItem">item whose version number should be retrieved</param>
        /// <returns>the current version</returns>
        public virtual string GetItemCurrentVersion(IBaseField versionedItem)
        {
            // Any failure, including building the wrapper, is swallowed, and an empty string is
            // returned. Callers cannot tell an error from an empty version.
            string currentVersion = String.Empty;
            try
            {
                AlmVersionedEntityWrapper entityWrapper = new AlmVersionedEntityWrapper(versionedItem);
                currentVersion = entityWrapper.CurrentVersion;
            }
            catch
            {
                return String.Empty;
            }
            return currentVersion;
        }
        /// <summary>
        /// Gets the the current version number of versionedItem item, inputted as parameter
        /// </summary>
        /// <param name="versionedItem">versionedItem object</param>
        /// <returns>the current version number</returns>
        public int GetItemCurrentVersionNumber(IBaseField versionedItem)
        {
            // No error handling here, so wrapper exceptions reach the caller.
            var entityWrapper = new AlmVersionedEntityWrapper(versionedItem);
            return entityWrapper.CurrentVersionNum;
        }

        /// <summary>
        /// Check if item is in its first version
        /// </summary>
        /// <param name="versionedItem">versionedItem object</param>
        public bool IsFirstVersion(IBaseField versionedItem)
        {
            // No error handling here either, so wrapper exceptions reach the caller.
            var entityWrapper = new AlmVersionedEntityWrapper(versionedItem);
            return entityWrapper.IsFirstVersion();
        }


        #region Constructors
        public BaseUttVersionControlManager()
        {
        }
        #endregion
    }
}

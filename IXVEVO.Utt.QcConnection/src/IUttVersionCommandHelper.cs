/*
 * Commands on a versioned item: check in, check out, undo check-out, and show history or baseline
 * history. Two overloads also take a UI flag and comment text.
 */
namespace IXVEVO.Utt.QcConnection
{
    public interface IUttVersionCommandHelper
    {
        void ExecuteCheckInCommand(object item);
        void ExecuteCheckOutCommand(object item);
        void ExecuteUndoCheckOutCommand(object item);
        void ExecuteViewHistoryCommand(object item);
        void ExecuteViewBaselineHistoryCommand(object item);
        void ExecuteCheckInCommand(object item, bool useUI, string comments);
        void ExecuteCheckOutCommand(object item, bool useUI, string comments);
    }
}

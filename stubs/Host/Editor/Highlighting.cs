// Stand-in namespace of the editor's syntax highlighting (ICSharpCode.AvalonEdit.Highlighting): the add-in
// imports it; none of its members are called.
namespace ICSharpCode.AvalonEdit.Highlighting
{
    internal static class HighlightingNamespace { }
}

// Stand-in for the workbench's text position type (ICSharpCode.NRefactory.Location): a 1-based line and
// column, empty when either is below 1.
namespace ICSharpCode.NRefactory
{
    public struct Location
    {
        public static readonly Location Empty = new Location(-1, -1);

        public Location(int column, int line)
        {
            Column = column;
            Line = line;
        }

        public int Line { get; }
        public int Column { get; }
        public bool IsEmpty => Line <= 0 || Column <= 0;

        public override string ToString() => $"(Line {Line}, Col {Column})";
    }
}

namespace ICSharpCode.NRefactory.Ast
{
    /// <summary>The add-in imports this namespace; none of its members are called.</summary>
    internal static class AstNamespace { }
}

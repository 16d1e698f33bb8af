/*
 * Defines the shared parts of the C syntax tree used with a Gppg parser: a node interface, a
 * source-location type, a base node with parent and child links, operator nodes, a visitor base
 * and a scanner base. AddChild sets the child's Parent before appending it, so the tree is linked
 * in both directions. Locations are widened with Merge and turned back into source text through
 * the ScanBuff they carry. The base Accept only walks the children, and node types override it to
 * call their own Visit overload, passing the same data object down.
 */
using System.Collections.Generic;
using System.Text;
using QUT.Gppg;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser
{
    internal interface IAstCNode
    {
        AnsiCLocation Location { get; }
        IAstCNode Parent { get; set; }
        List<IAstCNode> Children { get; set; }

        void AddChild(IAstCNode childNode);
        object Accept(IAstCVisitor visitor, object data);
        object AcceptChildren(IAstCVisitor visitor, object data);
    }

    /// <summary>
    /// Source span of a node, given as start and end line and column plus start and end offsets
    /// into WorkingBuffer; IMerge lets Gppg combine the locations of a rule's symbols.
    /// </summary>
    internal class AnsiCLocation : IMerge<AnsiCLocation>
    {
        internal int StartLine { get; private set; }

        internal int StartColumn { get; private set; }

        internal int EndLine { get; private set; }

        internal int EndColumn { get; private set; }

        internal int StartOffset { get; private set; }

        internal int EndOffset { get; private set; }

        internal ScanBuff WorkingBuffer { get; private set; }

        /// <summary>
        /// All numbers stay 0 and WorkingBuffer stays null; ScanBase uses this as its initial
        /// yylloc.
        /// </summary>
        public AnsiCLocation()
        {

        }

        public AnsiCLocation(int startLine, int startColumn, int endLine, int endColumn, int startOffset, int endOffset,
            ScanBuff workingBuffer)
        {
            StartLine = startLine;
            StartColumn = startColumn;
            EndLine = endLine;
            EndColumn = endColumn;
            StartOffset = startOffset;
            EndOffset = endOffset;
            WorkingBuffer = workingBuffer;
        }

        public AnsiCLocation Merge(AnsiCLocation last)
        {
            return new AnsiCLocation(StartLine, StartColumn, last.EndLine, last.EndColumn, StartOffset, last.EndOffset,WorkingBuffer);
        }

        /// <summary>
        /// Reads the text between the two offsets from the working buffer, so WorkingBuffer must be
        /// set.
        /// </summary>
        public override string ToString()
        {
            return WorkingBuffer.GetString(StartOffset, EndOffset);
        }
    }

    /// <summary>
    /// Base for all nodes, holding the location and a child list that starts empty.
    /// </summary>
    internal abstract class AstAbstractCNode : IAstCNode
    {
        private AnsiCLocation _location;
        private List<IAstCNode> _children = new List<IAstCNode>();

        protected AstAbstractCNode()
        { }

        protected AstAbstractCNode(AnsiCLocation location)
        {
            _location = location;
        }

        public AnsiCLocation Location
        {
            get { return _location; }
            // Only subclasses can replace the location after construction.
            protected set { _location = value; }
        }

        public IAstCNode Parent { get; set; }

        public List<IAstCNode>  Children 
        {
            get { return _children; }
            // Assigning a new list does not set Parent on its nodes; only AddChild does that.
            set { _children = value; }
        }

        /// <summary>
        /// Sets Parent to this node before appending; a null child throws, and adding the same
        /// child twice lists it twice.
        /// </summary>
        public virtual void AddChild(IAstCNode childNode)
        {
            childNode.Parent = this;
            _children.Add(childNode);
        }

        /// <summary>
        /// The default ignores child results and returns the incoming data unchanged; node types
        /// with their own Visit overload replace this.
        /// </summary>
        public virtual object Accept(IAstCVisitor visitor, object data)
        {
           AcceptChildren(visitor, data);
            return data;
        }

        /// <summary>
        /// Calls Accept on each child in insertion order with the same data object, so anything the
        /// visitor gathers must live in data or in the visitor itself.
        /// </summary>
        public virtual object AcceptChildren(IAstCVisitor visitor, object data)
        {
            foreach (var c in _children)
            {
                c.Accept(visitor, data);
            }
            return data;
        }

    }

    /// <summary>
    /// Visitor base with one abstract Visit for each of the eight node types that dispatch to it; a
    /// subclass must implement all eight.
    /// </summary>
    internal abstract class AbstractAstCVisitor : IAstCVisitor
    {
        public abstract object Visit(AstCDeclaration declaration, object data);
        public abstract object Visit(AstCDeclarator declarator, object data);
        public abstract object Visit(AstCAssignmentExpression assigmentExpression, object data);
        public abstract object Visit(AstCFunctionCall functionCall, object data);
        public abstract object Visit(AstCFunctionDeclarator functionDeclarator, object data);
        public abstract object Visit(AstCArrayDeclarator declarator, object data);
        public abstract object Visit(AstCTypeDeclarator declarator, object data);
        public abstract object Visit(AstCFunctionDefinition functionDefinition, object data);
    }
}

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    /// <summary>
    /// Records only which unary operator was parsed; no operand is stored in this node.
    /// </summary>
    internal class AstCUnaryOperator : Parser.AstAbstractCNode
    {
        // unary_operator
        public enum UnaryOp
        {
            And, Times, Plus, Minus, Not, Lnot
        }

        private readonly UnaryOp _op;

        public AstCUnaryOperator(UnaryOp op)
        {
            _op = op;
        }

        public UnaryOp Op
        {
            get { return _op; }
        }
    }

    /// <summary>
    /// Declarator with no name, where only an optional pointer part is kept.
    /// </summary>
    internal class AstCAbstractDeclarator : Parser.AstAbstractCNode
    {
        public Parser.AstCPointerDeclarator Pointer { get; set; }
    }
}

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser
{
    /// <summary>
    /// Records only which binary operator was parsed; the operands are not fields of this node.
    /// </summary>
    internal class AstCBinaryOperator : AstAbstractCNode
    {
        // binary_operator
        public enum BinaryOp
        {
            Multiply, Divide, Mod, Plus, Minus, RightShift, LeftShift, Less, LessEqual, Greater, GreaterEqual, Equal, NotEqual, And, Or, Xor, LogicalAnd, LogicalOr
        }

        private readonly BinaryOp _op;

        public AstCBinaryOperator(BinaryOp op)
        {
            _op = op;
        }

        public BinaryOp Op
        {
            get { return _op; }
        }
    }

    /// <summary>
    /// Records which assignment operator was parsed; AstCAssignmentExpression passes it as a child
    /// between the left and right sides.
    /// </summary>
    internal class AstCAssignmentOperator : AstAbstractCNode
    {
        // assignment_operator
        public enum AssignOp
        {
            Assign, MulAssign, DivAssign, ModAssign, AddAssign, SubAssign, LeftAssign, RightAssign, AndAssign, XorAssign, OrAssign
        }

        private readonly AssignOp _op;

        public AstCAssignmentOperator(AssignOp op)
        {
            _op = op;
        }

        public AssignOp Op
        {
            get { return _op; }
        }
    }

    /// <summary>
    /// Adds nothing to the base, so a block's items are its children and traversal is the default
    /// child walk.
    /// </summary>
    internal class AstCBlockItemList : AstAbstractCNode
    {

    }

    /// <summary>
    /// Base class for all the scanners that are generated by Lex/Flex.
    /// Here's a lot of declarations that will be used by the generated scanner.
    /// </summary>
    internal abstract class ScanBase : AbstractScanner<IAstCNode, AnsiCLocation>
    {
        /// <summary>
        /// Holds the current token's location, which starts as an empty AnsiCLocation until a new
        /// one is set through yylloc.
        /// </summary>
        private AnsiCLocation __yylloc = new AnsiCLocation();
        public override AnsiCLocation yylloc { get { return __yylloc; } set { __yylloc = value; } }

        /// <summary>
        /// Called when end of file is reached. Return true to indicate that scanning is over.
        /// Override to implement different behavior.
        /// </summary>
        /// <returns>Always true (indicating that scanning is over)</returns>
        protected virtual bool yywrap()
        {
            return true;
        }
    }  // ScanBase
}

using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser
{
    /// <summary>
    /// The node types that the code-completion visitor visits. Each Accept calls the visitor's own
    /// overload; the rest rely on AstAbstractCNode for location, children and child-only traversal.
    /// </summary>
    internal class AstCDeclaration : AstAbstractCNode, IAstDeclaration
    {
        public AstCDeclaration(AstCDeclarationSpecifiers declarationSpecifiers, List<AstCInitDeclarator> initDeclarators, AnsiCLocation location)
            : base(location)
        {
            DeclarationSpecifiers = declarationSpecifiers;
            InitDeclarators = initDeclarators;
            AddChild(declarationSpecifiers);
            initDeclarators.ForEach(AddChild);
        }

        public AstCDeclarationSpecifiers DeclarationSpecifiers { get; private set; }

        public List<AstCInitDeclarator> InitDeclarators { get; private set; }

        public override object Accept(IAstCVisitor visitor, object data)
        {
            return visitor.Visit(this, data);
        }
    }

    internal class AstCDeclarator : AstAbstractCNode
    {
        public AstCDeclarator(AstCPointerDeclarator pointer, AstCDirectDeclarator directDeclarator, AnsiCLocation location)
            : base(location)
        {
            Pointer = pointer;
            DirectDeclarator = directDeclarator;
            if (pointer != null)
                AddChild(pointer);
            AddChild(directDeclarator);
        }

        /// <summary>
        /// Null when the declarator has no '*'.
        /// </summary>
        public AstCPointerDeclarator Pointer { get; private set; }

        public AstCDirectDeclarator DirectDeclarator { get; private set; }

        public override object Accept(IAstCVisitor visitor, object data)
        {
            return visitor.Visit(this, data);
        }

        public override string ToString()
        {
            return new string('*', Pointer == null ? 0 : Pointer.Level) + DirectDeclarator.Name;
        }
    }

    internal class AstCAssignmentExpression : AstCExpression
    {
        public AstCAssignmentExpression(IAstCNode left, AstCAssignmentOperator assignmentOperator, IAstCNode right, AnsiCLocation location)
            : base(location, left, assignmentOperator, right)
        {
            Right = right;
        }

        public IAstCNode Right { get; private set; }

        public override object Accept(IAstCVisitor visitor, object data)
        {
            return visitor.Visit(this, data);
        }
    }

    /// <summary>
    /// "name(parameters)"; its Name is the name of the declarator it is built on.
    /// </summary>
    internal class AstCFunctionDeclarator : AstCDirectDeclarator
    {
        public AstCFunctionDeclarator(AstCDirectDeclarator directDeclarator, AstCParameterList parameterList, AnsiCLocation location)
            : base(directDeclarator.Name, location)
        {
            DirectDeclarator = directDeclarator;
            ParameterList = parameterList;
            AddChild(directDeclarator);
            AddChild(parameterList);
        }

        public AstCDirectDeclarator DirectDeclarator { get; private set; }

        public AstCParameterList ParameterList { get; private set; }

        public override object Accept(IAstCVisitor visitor, object data)
        {
            return visitor.Visit(this, data);
        }
    }

    /// <summary>
    /// "name[...]...": Dimention counts the brackets, so "m[2][3]" has 2.
    /// </summary>
    internal class AstCArrayDeclarator : AstCDirectDeclarator
    {
        public AstCArrayDeclarator(AstCDirectDeclarator directDeclarator, AnsiCLocation location)
            : base(directDeclarator.Name, location)
        {
            AstCArrayDeclarator inner = directDeclarator as AstCArrayDeclarator;
            Dimention = inner == null ? 1 : inner.Dimention + 1;
            AddChild(directDeclarator);
        }

        public int Dimention { get; private set; }

        public override object Accept(IAstCVisitor visitor, object data)
        {
            return visitor.Visit(this, data);
        }
    }

    /// <summary>
    /// Children in source order: the declaration specifiers (absent in an old-style definition
    /// without a return type), the declarator, the old-style parameter declarations and the body.
    /// </summary>
    internal class AstCFunctionDefinition : AstAbstractCNode
    {
        public AstCFunctionDefinition(AnsiCLocation location)
            : base(location)
        {
        }

        /// <summary>
        /// Walks the old-style parameter declarations and the body, the function's own scope; the
        /// specifiers and the declarator belong to the visit that made the function.
        /// </summary>
        public override object AcceptChildren(IAstCVisitor visitor, object data)
        {
            foreach (IAstCNode child in Children.Where(c => !(c is AstCDeclarationSpecifiers) && !(c is AstCDeclarator)))
            {
                child.Accept(visitor, data);
            }
            return data;
        }

        public override object Accept(IAstCVisitor visitor, object data)
        {
            return visitor.Visit(this, data);
        }
    }

    internal class AstCFunctionCall : AstCExpression
    {
        /// <summary>
        /// FuncName is the callee's name, or its source text when it is not a plain name.
        /// </summary>
        public AstCFunctionCall(IAstCNode function, AstCNodeList argumentExpressionList, AnsiCLocation location)
            : base(location, function, argumentExpressionList)
        {
            AstCIdentifier identifier = function as AstCIdentifier;
            FuncName = identifier != null ? identifier.Name : function.Location.ToString();
            ArgumentExpressionList = argumentExpressionList;
        }

        public string FuncName { get; private set; }

        /// <summary>
        /// The arguments as children; null for "()".
        /// </summary>
        public AstCNodeList ArgumentExpressionList { get; private set; }

        public override object Accept(IAstCVisitor visitor, object data)
        {
            return visitor.Visit(this, data);
        }
    }

    internal class AstCPointerDeclarator : AstAbstractCNode
    {
        /// <summary>
        /// One '*' more than the pointer it is put before ("**" is 2); null for none.
        /// </summary>
        public AstCPointerDeclarator(AstCPointerDeclarator pointer, AnsiCLocation location)
            : base(location)
        {
            Level = pointer == null ? 1 : pointer.Level + 1;
        }

        public int Level { get; private set; }
    }
}

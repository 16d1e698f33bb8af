namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser
{
    /// <summary>
    /// Marker node types with no members of their own. They rely on AstAbstractCNode for location,
    /// children and child-only traversal.
    /// </summary>
    internal class AstCDeclaration : AstAbstractCNode
    {

    }

    internal class AstCDeclarator : AstAbstractCNode
    {

    }

    internal class AstCAssignmentExpression : AstAbstractCNode
    {

    }

    internal class AstCFunctionDeclarator : AstAbstractCNode
    {

    }

    internal class AstCArrayDeclarator : AstAbstractCNode
    {

    }

    internal class AstCTypeDeclarator : AstAbstractCNode
    {

    }

    internal class AstCFunctionDefinition : AstAbstractCNode
    {

    }

    internal class AstCFunctionCall : AstAbstractCNode
    {
    }

    internal class AstCPointerDeclarator : AstAbstractCNode
    {

    }
}

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser.Visitors.CodeCompletion.AuxiliaryInfo
{
    /// <summary>
    /// Represents additional information for tags generation for declarator.
    /// </summary>
    internal class AstCDeclaratorInfo
    {
        /// <summary>
        /// Pointer symbol to declarator.
        /// </summary>
        public AstCPointerDeclarator Pointer { get; set; }
        /// <summary>
        /// Declaration information.
        /// </summary>
        public AstCDeclarationInfo AstCDeclarationInfo { get; set; }

        /// <summary>
        /// Pairs a declarator's pointer with the declaration it belongs to, so tag generation can
        /// see both together; neither argument is checked.
        /// </summary>
        public AstCDeclaratorInfo(AstCPointerDeclarator pointer, AstCDeclarationInfo astCDeclarationInfo)
        {
            Pointer = pointer;
            this.AstCDeclarationInfo = astCDeclarationInfo;
        }
    }
}

/*
 * Bundles a declaration's specifiers, its source location and an untyped ExternalData object; all
 * three are set by the constructor and stay writable afterwards.
 */
namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser.Visitors.CodeCompletion.AuxiliaryInfo
{
    internal class AstCDeclarationInfo
    {
        public AstCDeclarationSpecifiers DeclarationSpecifiers { get; set; }

        public AnsiCLocation Location { get; set; }    

        public object ExternalData { get; set; }

        public AstCDeclarationInfo(AstCDeclarationSpecifiers specifiers, AnsiCLocation location, object extData)
        {
            DeclarationSpecifiers = specifiers;
            Location = location;
            ExternalData = extData;
        }
    }
}

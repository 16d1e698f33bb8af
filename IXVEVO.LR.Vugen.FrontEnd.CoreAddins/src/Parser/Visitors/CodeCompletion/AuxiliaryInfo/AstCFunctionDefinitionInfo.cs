namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser.Visitors.CodeCompletion.AuxiliaryInfo
{
    /// <summary>
    /// Represents additional information for tags generation for function definition.
    /// </summary>
    internal class AstCFunctionDefinitionInfo
    {
        /// <summary>
        /// Optional data.
        /// </summary>
        public object InternalData { get;set; }

        public object ExternalData { get; set; }

        /// <summary>
        /// Both values are opaque objects stored as given; the argument order is internal first,
        /// then external, regardless of the assignment order.
        /// </summary>
        public AstCFunctionDefinitionInfo(object internalData, object externalData)
        {
            ExternalData = externalData;
            InternalData = internalData;
        }
    }
}

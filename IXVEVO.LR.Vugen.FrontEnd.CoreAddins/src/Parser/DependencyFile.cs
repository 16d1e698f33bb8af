/*
 * Pairs a dependency file path with a direct or indirect flag; both values are set only through
 * the constructor.
 */
namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser
{
    internal class DependencyFile
    {
        public string FilePath { get; private set; }

        public bool IsDirect { get; private set; }

        public DependencyFile(string filePath, bool isDirect)
        {
            IsDirect = isDirect;
            FilePath = filePath;
        }
    }
}

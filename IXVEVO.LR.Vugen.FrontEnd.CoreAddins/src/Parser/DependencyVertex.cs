/*
 * Graph vertex keyed by a string that adds Resolved and IsDirty flags, both false when built; the
 * one-argument constructor uses weight 0.0.
 */
using NGenerics.DataStructures.General;
using IXVEVO.Utt.Logger;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser
{
    internal class DependencyVertex: Vertex<string>
    {
        public bool Resolved { get; set; }

        public bool IsDirty { get; set; }

        public DependencyVertex(string data):this(data, 0.0)
        {
        }

        public DependencyVertex(string data, double weight):base(data, weight)
        {
            Resolved = false;
            IsDirty = false;
        }
    }
}

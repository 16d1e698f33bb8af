/*
 * Holds a parameter's type and name as public, writable strings, stored unchanged by the
 * constructor.
 */
using System;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser
{
    internal class Parameter
    {
        public string Type;
        public string Name;        
        public Parameter(string type,string name)
        {
            Type = type;
            Name = name;            
        }
    }
}

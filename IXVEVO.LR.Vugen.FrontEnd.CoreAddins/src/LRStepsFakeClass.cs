/*
 * Builds a compilation unit whose one class carries, as methods, the code-completion methods of
 * the steps supported by the active script. LrStepsFakeCompilationUnit creates that root class in
 * its constructor and registers it in its class list. LrStepsFakeMethodsFiller then adds to the
 * class one method per step completion method, with one parameter per argument.
 * LrStepsFakeUsingScope is the unit's scope and holds nothing. Most interface members of both
 * types return null, false, an empty string or an empty region. Only the root class, the class
 * list, the file name and the using scope carry real content.
 */
using System.Collections.Generic;
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;
using IXVEVO.LR.VuGen.ServiceCore.Data.StepService;
using IXVEVO.LR.VuGen.ServiceCore.Data.ProjectSystem;
using IXVEVO.LR.Vugen.Common;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Dom;
using System.Collections.ObjectModel;
using IXVEVO.LR.VuGen.Dom.VuGenC;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    /// <summary>
    /// Has no namespace, parent, child scopes or usings, and each LrStepsFakeCompilationUnit
    /// creates its own instance. ChildScopes and Usings give null rather than an empty list, so
    /// callers must check them before iterating.
    /// </summary>
    public class LrStepsFakeUsingScope : IUsingScope
    {
        #region IUsingScope Members

        public IList<IUsingScope> ChildScopes
        {
            get
            {
                return null;
            }
        }

        public string NamespaceName
        {
            get
            {
                return string.Empty;
            }
        }

        public IUsingScope Parent
        {
            get
            {
                return null;
            }
        }

        public DomRegion Region
        {
            get
            {
                return DomRegion.Empty;
            }
        }

        public IList<IUsing> Usings
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region IFreezable Members

        /// <summary>
        /// Freeze does nothing and IsFrozen stays false, so this object never reports itself
        /// frozen.
        /// </summary>
        public void Freeze()
        {
            // stub impl
        }

        public bool IsFrozen
        {
            get
            {
                return false;
            }
        }

        #endregion
    }

    public class LrStepsFakeCompilationUnit : ICompilationUnit
    {
        /// <summary>
        /// Created once in the constructor and also stored as the first entry of _classes, so
        /// RootClass and Classes[0] are the same object.
        /// </summary>
        private readonly IClass _rootClass;
        private List<IClass> _classes = new List<IClass>();
        private LrStepsFakeUsingScope _usingScope = new LrStepsFakeUsingScope();

        public LrStepsFakeCompilationUnit()
        {
            _rootClass = new DefaultClass(this, "IXVEVO.LR.CStepDescription");
            Classes.Add(_rootClass);
        }

        public IClass RootClass
        {
            get
            {
                return _rootClass;
            }
        }

        #region ICompilationUnit Members

        public IList<IClass> Classes
        {
            get
            {
                return _classes;
            }
        }

        /// <summary>
        /// The name is fixed and assignments are discarded, so the getter returns the same value
        /// after any set.
        /// </summary>
        public string FileName
        {
            get
            {
                return "CStepDescription.c";
            }
            set
            {
                // not used
            }
        }

        public IUsingScope UsingScope
        {
            get
            {
                return _usingScope;
            }
        }

        public IList<IAttribute> Attributes
        {
            get
            {
                return null;
            }
        }

        public IList<IComment> DokuComments
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Always reports that compiling had no errors; the setter discards the value.
        /// </summary>
        public bool ErrorsDuringCompile
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public IList<FoldingRegion> FoldingRegions
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// No position maps to a class: the result is null for every line and column, even inside
        /// the root class.
        /// </summary>
        public IClass GetInnermostClass(int caretLine, int caretColumn)
        {
            return null;
        }

        public LanguageProperties Language
        {
            get
            {
                return null;
            }
        }

        public IList<IComment> MiscComments
        {
            get
            {
                return null;
            }
        }

        public IProjectContent ProjectContent
        {
            get
            {
                return null;
            }
        }

        public object Tag
        {
            get
            {
                return null;
            }
            set
            {
                // NOT used
            }
        }

        public IList<TagComment> TagComments
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region IFreezable Members

        public void Freeze()
        {
            // stub impl
        }

        public bool IsFrozen
        {
            get
            {
                return false;
            }
        }

        #endregion
    }

    internal static class LrStepsFakeMethodsFiller
    {
        internal static IVuGenScript GetActiveScript()
        {
            return VuGenServiceManager.GetService<IVuGenProjectService>().GetActiveScript();
        }

        /// <summary>
        /// Appends methods to classObj from the steps that the step service reports as supported
        /// for the active script. With no active script it returns without changing the class.
        /// Names are not checked against methods already present, so running it twice on one class,
        /// or two steps offering the same method name, gives repeated entries.
        /// </summary>
        internal static void FillLrMethods(IClass classObj)
        {
            IVuGenScript script = GetActiveScript();
            if (script == null)
            {
                return;
            }

            IStepService stepService = VuGenServiceManager.GetService<IStepService>();
            ReadOnlyCollection<UIStepsGroup> supportedSteps =
                stepService.GetSupportedSteps(script);

            foreach (UIStepsGroup stepsGroup in supportedSteps)
            {
                Log.VuGen.Debug(">>> C CodeCompletion: new step group found: "
                    + stepsGroup.Name);
                foreach (UIStep step in stepsGroup.Steps)
                {
                    foreach (CodeCompletionMethod method in step.CodeCompletionMethods)
                    {
                        // Each method gets one parameter per completion argument, in argument
                        // order. Every parameter is typed void and has an empty region, so only
                        // names carry over; a method with arguments a and b gets parameters a and
                        // b.
                        IMethod newMethod =
                            new DefaultMethod(classObj, method.Name);

                        foreach (CodeCompletionArgument arg in method.Arguments)
                        {
                            IParameter param
                                = new DefaultParameter(arg.Name, VugenCReturnType.VoidType, DomRegion.Empty);
                            newMethod.Parameters.Add(param);
                        }
                        classObj.Methods.Add(newMethod);
                    }
                }
            }
        }
    }
}

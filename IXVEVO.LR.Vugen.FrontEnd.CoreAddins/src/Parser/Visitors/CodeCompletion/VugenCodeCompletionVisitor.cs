/*
 * Walks a parsed C syntax tree and fills a VuGenCCompilationUnit with code-completion data:
 * methods built from function declarators, variables built from declarators, a record of every
 * visited function call with its arguments, and folding regions for long calls. Declaration visits
 * wrap the type specifiers in an AstCDeclarationInfo, declarator visits add the pointer in an
 * AstCDeclaratorInfo, and the leaf declarator visits turn both into a field or a method. A
 * function definition is visited twice: first to build its method, then its children are visited
 * with an AstCFunctionDefinitionInfo so that variables declared inside are stored in that method's
 * Variables rather than in the unit's globals. Folding text for a call comes from step-folding
 * rules that are fetched through the step service and cached per step name in _foldings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXVEVO.LR.VuGen.Dom.VuGenC;
using IXVEVO.LR.VuGen.Dom.VuGenC.C;
using IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser.Visitors.CodeCompletion.AuxiliaryInfo;
using IXVEVO.LR.VuGen.BackEnd.StepManager.StepData;
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;
using IXVEVO.LR.VuGen.ServiceCore.Descriptors;
using IXVEVO.LR.VuGen.ServiceCore.Enums;
using IXVEVO.LR.VuGen.ServiceCore.Data.StepService;
using IXVEVO.Utt.Parser;
using IXVEVO.Utt.Parser.Interfaces;
using ICSharpCode.SharpDevelop.Dom;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser.Visitors.CodeCompletion
{
	/// <summary>
	/// Creates steps, variables etc.
	/// </summary>
	internal class VugenCodeCompletionVisitor : AbstractAstCVisitor
	{
	    /// <summary>
	    /// Resolved once in the constructor and used only by GetStepFoldings to look up folding
	    /// rules for a step name.
	    /// </summary>
	    private readonly IStepService _stepService;

		/// <summary>
		/// Cache of folding rules keyed by exact step name. Only names that match exactly one
		/// supported step are stored, so names with zero or several matches are queried again on
		/// every lookup.
		/// </summary>
		private readonly Dictionary<string, List<StepFolding>> _foldings;

		/// <summary>
		/// Every result of the visit (methods, variables, calls, folding regions) is written into
		/// this unit and its RootClass.
		/// </summary>
		private readonly VuGenCCompilationUnit _unit;

	    /// <summary>
	    /// Initializes a new instance of the <see cref="VugenCodeCompletionVisitor"/> class.
	    /// </summary>
	    /// <param name="unit">The unit.</param>
	    public VugenCodeCompletionVisitor(VuGenCCompilationUnit unit)
		{
            if (unit == null)
            {
                throw new ArgumentNullException("unit");
            }

		    _unit = unit;

	        // Both the service and the cache live as long as this visitor, so cached folding rules
	        // are reused across all calls visited with one instance.
	        _stepService = VuGenServiceManager.GetService<IStepService>();
			_foldings = new Dictionary<string, List<StepFolding>>();
		}

		public override object Visit(AstCDeclaration declaration, object data)
		{
			// A declaration with no declarators yields nothing to store.
			if (declaration.InitDeclarators == null)
				return null;
			foreach (AstCInitDeclarator declarator in declaration.InitDeclarators)
			{
				// Each declarator gets its own info holding the shared specifiers and the incoming
				// data; that data later reaches StoreField as ExternalData and decides whether the
				// variable is local to a function or global.
				AstCDeclarationInfo info = new AstCDeclarationInfo(declaration.DeclarationSpecifiers, declarator.Location, data);
				declarator.Accept(this, info);
			}
			return null;
		}

		public override object Visit(AstCDeclarator declarator, object data)
		{
			AstCDeclarationInfo prevInfo = data as AstCDeclarationInfo;
			// Adds the declarator's pointer to the declaration info so the leaf visit can count
			// the pointer levels when it builds the type.
			AstCDeclaratorInfo info = new AstCDeclaratorInfo(declarator.Pointer, prevInfo);
			return declarator.DirectDeclarator.Accept(this, info);
		}

		/// <summary>
		/// Visiting the <see cref="AstCArrayDeclarator">node</see>
		/// </summary>
		/// <param name="declarator">The <see cref="AstCArrayDeclarator">node</see></param>
		/// <param name="data">data</param>
		/// <returns>Return <see cref="IField">field</see> data</returns>
		public override object Visit(AstCArrayDeclarator declarator, object data)
		{
			AstCDeclaratorInfo info = data as AstCDeclaratorInfo;
			if (declarator == null || info == null)
				return null;
			// The element type is built from the specifiers plus pointer levels first, then
			// wrapped in an array type with the declarator's dimension.
			IReturnType returnType = GetReturnType(info.Pointer, info.AstCDeclarationInfo.DeclarationSpecifiers);
			ArrayReturnType arrayType = new ArrayReturnType(_unit.ProjectContent, returnType, declarator.Dimention);
			IField field = CreateFieldObject(declarator, arrayType);
			// When the declaration sits inside a function definition, ExternalData is an
			// AstCFunctionDefinitionInfo whose InternalData is that function's method; otherwise
			// null is passed and the field goes to the globals.
			AstCFunctionDefinitionInfo prevInfo = info.AstCDeclarationInfo.ExternalData as AstCFunctionDefinitionInfo;
			StoreField(prevInfo == null ? null : prevInfo.InternalData, field);
			return field;
		}

		/// <summary>
		/// Visiting the <see cref="AstCTypeDeclarator">node</see>
		/// </summary>
		/// <param name="declarator">The <see cref="AstCTypeDeclarator">node</see></param>
		/// <param name="data">data</param>
		/// <returns>Return <see cref="IField">field</see> data</returns>
		public override object Visit(AstCTypeDeclarator declarator, object data)
		{
			AstCDeclaratorInfo info = data as AstCDeclaratorInfo;
			if (info == null)
				return null;
			IReturnType returnType = GetReturnType(info.Pointer, info.AstCDeclarationInfo.DeclarationSpecifiers);
			// Same path as the array case without the array wrapper, so `char *p;` yields a
			// one-level reference to the char type.
			IField field = CreateFieldObject(declarator, returnType);
			AstCFunctionDefinitionInfo prevInfo = info.AstCDeclarationInfo.ExternalData as AstCFunctionDefinitionInfo;
			StoreField(prevInfo == null ? null : prevInfo.InternalData, field);
			return field;
		}

		/// <summary>
		/// Visits the <see cref="AstCFunctionDeclarator">AstCFunctionDeclarator</see> node.
		/// </summary>
		/// <param name="functionDeclarator">Node to visit.</param>
		/// <param name="data">External data to visit.</param>
		/// <returns>Returns IMethod.</returns>
		public override object Visit(AstCFunctionDeclarator functionDeclarator, object data)
		{
			AstCDeclaratorInfo info = data as AstCDeclaratorInfo;
			if (info == null)
				return null;
			// CreateMethodObject returns null for an unnamed declarator, and only a non-null
			// method is added. No check for an existing method of the same name is made here.
			IUttMethod method = CreateMethodObject(functionDeclarator, info);
            if (method != null)
            {
                _unit.RootClass.Methods.Add(method);
            }

			return method;
		}

		/// <summary>
		/// Visits the <see cref="AstCFunctionDefinition">AstCFunctionDefinition</see> node. Creates an IMethod object and adds it to the unit.
		/// </summary>
		/// <param name="functionDefinition">Node to visit.</param>
		/// <param name="data">External data to visit.</param>
		/// <returns>Returns IMethod.</returns>
		public override object Visit(AstCFunctionDefinition functionDefinition, object data)
		{
			// At least two children are needed: either specifiers and a declarator, or a
			// declarator and a body.
			if (functionDefinition.Children == null || functionDefinition.Children.Count < 2)
				return null;
			IUttMethod function;
			// With leading specifiers the declarator is the second child; without them it is the
			// first, and the null specifiers make CreateMethodObject keep its default function
			// type.
			if (functionDefinition.Children[0] is AstCDeclarationSpecifiers)
			{
				AstCDeclarationSpecifiers specifiers = functionDefinition.Children[0] as AstCDeclarationSpecifiers;
				AstCDeclarationInfo info = new AstCDeclarationInfo(specifiers, functionDefinition.Location, data);
				function = functionDefinition.Children[1].Accept(this, info) as IUttMethod;
			}
			else
			{
				AstCDeclarationInfo info = new AstCDeclarationInfo(null, functionDefinition.Location, data);
				function = functionDefinition.Children[0].Accept(this, info) as IUttMethod;
			}
			// Children are visited again with the function as scope so that locals and nested
			// calls in the body are attached to this method. The declarator child is not visited
			// a second time: AstCFunctionDefinition.AcceptChildren skips it.
			functionDefinition.AcceptChildren(this, new AstCFunctionDefinitionInfo(function, data));
			return function;
		}

		/// <summary>
		/// Visits the <see cref="AstCFunctionCall">AstCFunctionCall</see> node.
		/// Adds it step to the units' list of steps.
		/// </summary>
		/// <param name="functionCall">Node to visit.</param>
		/// <param name="data">External data to visit.</param>
		/// <returns>Returns IMethod.</returns>
		public override object Visit(AstCFunctionCall functionCall, object data)
		{
            // The object initializer sets Name on the Signature instance the FunctionCall already
            // holds, rather than assigning a new signature.
            FunctionCall stepCall = new FunctionCall
            {
                Signature =
                {
                    Name = functionCall.FuncName
                }
            };

            AnsiCLocation location = functionCall.Location;
            // The location is copied with the unit's file name, start and end as (line, column)
            // pairs, and both offsets.
            stepCall.Location = new FunctionCallLocation(_unit.FileName,
                Tuple.Create(location.StartLine, location.StartColumn),
                Tuple.Create(location.EndLine, location.EndColumn),
                location.StartOffset, location.EndOffset);

	        FillStepParameters(stepCall, functionCall);
            
			// Each visited call is recorded, including calls passed directly as arguments, because
			// of the recursion below.
			_unit.FunctionCalls.Add(stepCall);

			AddFunctionCallFolding(functionCall);

			if (functionCall.ArgumentExpressionList != null)
			{
				// Only direct children that are themselves calls are visited, so in `a(b + c())`
				// the call to c sits inside an expression node and is not recorded.
				foreach (IAstCNode child in functionCall.ArgumentExpressionList.Children)
				{
					if (child is AstCFunctionCall)
						child.Accept(this, data);
				}
			}
			// The incoming data is returned unchanged.
			return data;
		}

		/// <summary>
		/// Visits the <see cref="AstCAssignmentExpression">AstCAssignmentExpression</see> node.
		/// </summary>
		/// <param name="assigmentExpression">Node to visit.</param>
		/// <param name="data">External data to visit.</param>
		/// <returns>Proccesed external data.</returns>
		public override object Visit(AstCAssignmentExpression assigmentExpression, object data)
		{
			if (assigmentExpression == null || assigmentExpression.Right == null)
				return null;
			// Only the right-hand side is visited, so a call there is recorded while the assigned
			// target is ignored.
			return assigmentExpression.Right.Accept(this, data);
		}

		private IField CreateFieldObject(AstCDirectDeclarator declarator, IReturnType returnType)
		{
			if (declarator == null)
				return null;
			// The field always gets an empty region and the unit's RootClass as its declaring
			// class, whichever scope it is stored in.
			return new DefaultField.LocalVariableField(returnType, declarator.Name, DomRegion.Empty, _unit.RootClass);
		}

		private void StoreField(object scope, IField field)
		{
			// Any scope that is not an IUttMethod, including null, selects the unit's global
			// variables.
			IDictionary<string, IField> variables;
			//Scope is method
			if (scope != null && scope is IUttMethod)
				variables = ((IUttMethod) scope).Variables;
				//Scope is global
			else
				variables = _unit.GlobalVariables;

		    // The first declaration of a name wins; a later one with the same name in the same
		    // scope is dropped.
		    if (variables.ContainsKey(field.Name) == false)
		    {
		        variables.Add(field.Name, field);
		    }
		}

		private void AddFunctionCallFolding(AstCFunctionCall functionCall)
		{
	        if (functionCall == null)
	            return;

	        AnsiCLocation functionLocation = functionCall.Location;

	        if (functionLocation == null)
	            return;

	        // The folding settings are read on each call, so a change in configuration applies to
	        // calls visited afterwards.
	        IVugenConfigurationService vugenConfigurationService = VuGenServiceManager.GetService<IVugenConfigurationService>();
	        IFoldingConfiguration foldingConfiguration = vugenConfigurationService.FoldingSettings;

	        if (foldingConfiguration == null ||
	            !foldingConfiguration.EnableFolding)
	            return;

	        if (!foldingConfiguration.EnableStepsFolding)
	            return;

            int functionLines = functionLocation.EndLine - functionLocation.StartLine + 1;
            int functionLegth = functionLocation.EndOffset - functionLocation.StartOffset;

		    if (functionLines > foldingConfiguration.FoldedStepMinimumLines || functionLegth > foldingConfiguration.FoldedStepMinimumLength)
		    {
		        // The region uses LocationToRegion, so both columns are shifted to be 1-based.
		        DomRegion region = LocationToRegion(functionLocation);
                String foldText = BuildFoldingText(functionCall);

		        FoldingRegion foldingRegion = new FoldingRegion(foldText,
		                                                        region);
		        _unit.FoldingRegions.Add(foldingRegion);
		    }
		}

	    private String BuildFoldingText(AstCFunctionCall functionCall)
		{
	        // A call with no arguments folds to its bare name.
	        if (functionCall.ArgumentExpressionList == null ||
	            functionCall.ArgumentExpressionList.Children == null ||
	            functionCall.ArgumentExpressionList.Children.Count == 0)
	            return functionCall.FuncName;

            List<StepFolding> stepFoldings = GetStepFoldings(functionCall.FuncName);

            // Without rules for this step name the fold text is the bare name.
            if (stepFoldings.Count == 0)
	        {
	            return functionCall.FuncName;
	        }

            StringBuilder builder = new StringBuilder(functionCall.FuncName);

	        // Rules are applied in list order. Each rule appends its optional text, then values
	        // picked by argument index, then values picked by attribute name; a DoNotDisplay rule
	        // contributes only its text.
	        foreach (StepFolding folding in stepFoldings)
            {
                if (folding.HasText)
                {
                    builder.Append(" " + folding.Text);
                }

                if (folding.DisplayType != FoldingDisplayType.DoNotDisplay)
                {
                    if (folding.HasIndicies)
                    {
                        BuildFoldingTextFromIndecies(builder, functionCall, folding);
                    }

                    if (folding.HasAttributes)
                    {
                        BuildFoldingAttributesText(builder, functionCall, folding);
                    }
                }
            }

            return builder.ToString();
	    }

        private void BuildFoldingAttributesText(StringBuilder builder, AstCFunctionCall functionCall, StepFolding folding)
        {
            // Rules with a negative index and an attribute name are searched in every
            // string-literal argument, so an attribute found in two literals is appended twice.
            foreach (IAstCNode node in functionCall.ArgumentExpressionList.Children)
            {
                AstCStringLiteral stringLiteral = node as AstCStringLiteral;
                if (stringLiteral != null)
                {
                    foreach (IndexWithKey index in folding.Indecies.Where(index =>index.Index < 0 && !string.IsNullOrEmpty(index.AttributeName)))
                    {
                        string attribute = GetAttributeDisplayText(stringLiteral.Literal,
                            index.AttributeName + "=",
                            folding.DisplayType);

                        if (!string.IsNullOrEmpty(attribute))
                        {
                            builder.Append(" " + attribute);
                        }
                    }
                }
            }
        }

	    private void BuildFoldingTextFromIndecies(StringBuilder builder, AstCFunctionCall functionCall, StepFolding folding)
	    {
            // Indexes outside 0 to argument count minus one are skipped, as are arguments that are
            // not string literals or that are blank.
            int maxIndex = functionCall.ArgumentExpressionList.Children.Count - 1;
            foreach (IndexWithKey index in folding.Indecies.Where(index => index.Index >= 0 && index.Index <= maxIndex))
            {
                AstCStringLiteral stringLiteral = functionCall.ArgumentExpressionList.Children[index.Index] as AstCStringLiteral;

                if (stringLiteral != null)
                {
                    string parameterValue = stringLiteral.Literal;

                    if (string.IsNullOrWhiteSpace(parameterValue))
                    {
                        continue;
                    }

                    // ParameterOnly appends the whole literal even when the rule names an
                    // attribute.
                    if (folding.DisplayType != FoldingDisplayType.ParameterOnly)
                    {
                        AppendTextFromParameter(builder, parameterValue, index, folding.DisplayType);
                    }
                    else
                    {
                        builder.Append(" " + parameterValue);
                    }
                }
            }
	    }

	    private void AppendTextFromParameter(StringBuilder builder, string parameterValue, IndexWithKey item, FoldingDisplayType foldingDisplayType)
	    {
            // Without an attribute name the whole literal is appended; with one, only the matched
            // attribute is appended, and nothing is appended if the attribute is not found.
            if (string.IsNullOrEmpty(item.AttributeName))
            {
                builder.Append(" " + parameterValue);
            }
            else
            {
                string attribute = GetAttributeDisplayText(parameterValue, item.AttributeName + "=",
                    foldingDisplayType);

                if (string.IsNullOrEmpty(attribute))
                {
                    return;
                }

                builder.Append(" " + attribute);
            }
	    }

        private string GetAttributeDisplayText(string parameterValue, string attributeNameWithEquation, FoldingDisplayType foldingDisplayType)
        {
            // Example: in "Name=Login;Type=submit" with "Name=" the start is 0 and the next ';'
            // after the name is at 10. ValueOnly returns "Login"; other display types return
            // "Name=Login". Without a ';' the text runs to the end. The search is a plain
            // substring match, so "Name=" also matches inside "UserName=".
            int parameterAttributeStart = parameterValue.IndexOf(attributeNameWithEquation);

            if (parameterAttributeStart < 0)
            {
                return null;
            }

            int parameterAttributeEnd = parameterValue.IndexOf(";",
                parameterAttributeStart + attributeNameWithEquation.Length);

            if (parameterAttributeEnd < 0)
            {
                parameterAttributeEnd = parameterValue.Length;
            }

            if (foldingDisplayType == FoldingDisplayType.ValueOnly)
            {
                int parameterValueStartIndex = parameterAttributeStart + attributeNameWithEquation.Length;
                return parameterValue.Substring(parameterValueStartIndex, parameterAttributeEnd - parameterValueStartIndex);
            }

            return parameterValue.Substring(parameterAttributeStart, parameterAttributeEnd - parameterAttributeStart);
        }

        private List<StepFolding> GetStepFoldings(string stepName)
        {
            // Cached rules are returned directly; the list is the step's own StepFoldings
            // instance, not a copy.
            if (_foldings.ContainsKey(stepName))
            {
                return _foldings[stepName];
            }

            IEnumerable<UIStep> uiStepsGrouped;
            try
            {
                // GetSupportedSteps(null) is flattened across step groups, and only steps that
                // have at least one folding rule are kept.
                uiStepsGrouped = _stepService.GetSupportedSteps(null)
                        .SelectMany(uiStepGroup => uiStepGroup.Steps)
                        .Where(uiStep => uiStep.StepFoldings.Count > 0);
            }
            catch
            {
                // fault tolerance for parser unit tests
                return new List<StepFolding>();
            }

            IEnumerable<UIStep> uiSteps = uiStepsGrouped.Where(step => string.Equals(step.Name, stepName, StringComparison.Ordinal));

            List<UIStep> steps = uiSteps.ToList();
            List<StepFolding> result = new List<StepFolding>();

            // Only a unique name match is cached and returned; zero or several matches give an
            // empty list.
            if (steps.Count == 1)
            {
                result = steps[0].StepFoldings;
                _foldings.Add(stepName, result);
            }

            return result;
	    }

	    private static void FillStepParameters(FunctionCall stepCall, AstCFunctionCall functionCall)
	    {
	        // A call without an argument list gets no parameters.
	        if (functionCall.ArgumentExpressionList == null)
                return;

            FunctionCallParametersList parameters = stepCall.Signature.Parameters;

            // Arguments of unsupported node kinds map to null and are dropped, so parameter
            // positions can differ from argument positions.
            parameters.AddRange(functionCall.ArgumentExpressionList.Children
                .Select(GetStepParameter)
                .Where(stepParameter => stepParameter != null));
	    }

	    private static FunctionCallParameter GetStepParameter(IAstCNode functionParameter)
	    {
	        // The order of these tests decides the kind: string and char literals become String,
	        // int and double constants become Constant, identifiers become Variable, calls become
	        // Parameter, and only then does any other expression become MultiLineString.
	        if (functionParameter is AstCStringLiteral)
	        {
	            return new FunctionCallParameter(((AstCStringLiteral) functionParameter).Literal, ParameterType.String);
	        }

            if (functionParameter is AstCConstant<int>)
            {
                // Numbers are formatted with ToString() and the current culture, so a double's
                // decimal separator depends on that culture.
                return new FunctionCallParameter(((AstCConstant<int>)functionParameter).Val.ToString(), ParameterType.Constant);
            }

            if (functionParameter is AstCConstant<double>)
            {
                return new FunctionCallParameter(((AstCConstant<double>)functionParameter).Val.ToString(), ParameterType.Constant);
            }

            if (functionParameter is AstCConstant<char>)
            {
                return new FunctionCallParameter(((AstCConstant<char>)functionParameter).Val.ToString(), ParameterType.String);
            }

	        if (functionParameter is AstCIdentifier)
	        {
                return new FunctionCallParameter(((AstCIdentifier) functionParameter).Name, ParameterType.Variable);
	        }

	        if (functionParameter is AstCFunctionCall)
	        {
	            AstCFunctionCall functionCall = (AstCFunctionCall)functionParameter;

                // The nested call is rebuilt as text: its name, then each argument in parentheses.
                // String, Parameter, Constant and MultiLineString arguments are wrapped in double
                // quotes, others are appended as they are, and nested calls are handled by
                // recursion.
                StringBuilder fParameterBuilder = new StringBuilder(functionCall.FuncName);
                fParameterBuilder.Append("(");

	            if (functionCall.ArgumentExpressionList != null)
	            {
                    foreach (IAstCNode node in functionCall.ArgumentExpressionList.Children)
                    {
                        FunctionCallParameter fParameter = GetStepParameter(node);

                        if (fParameter.Type == ParameterType.String ||
                            fParameter.Type == ParameterType.Parameter ||
                            fParameter.Type == ParameterType.Constant ||
                            fParameter.Type == ParameterType.MultiLineString)
                        {
                            fParameterBuilder.Append(string.Format("\"{0}\"", fParameter));
                        }
                        else
                        {
                            fParameterBuilder.Append(fParameter);
                        }

                        int index = functionCall.ArgumentExpressionList.Children.IndexOf(node);
                        // A comma follows every argument except the last one in the list.
                        if (index >= 0 && index < functionCall.ArgumentExpressionList.Children.Count - 1)
                        {
                            fParameterBuilder.Append(",");
                        }
                    }
	            }

                fParameterBuilder.Append(")");

                return new FunctionCallParameter(fParameterBuilder.ToString(), ParameterType.Parameter);
	        }

            if (functionParameter is AstCExpression)
            {
                // For a general expression the location's text is used as the parameter value.
                return new FunctionCallParameter(((AstCExpression)functionParameter).Location.ToString(), ParameterType.MultiLineString);
            }

	        return null;
	    }

        private IUttMethod CreateMethodObject(AstCFunctionDeclarator functionDeclarator, AstCDeclaratorInfo astCDeclaratorInfo)
        {
			// The return type falls back to the default function type when there are no
			// specifiers, and the body region stays empty when there is no declaration info.
			IReturnType returnType = VugenCReturnType.DefaultFunctionType;
			DomRegion bodyRegion = new DomRegion();
			if (astCDeclaratorInfo != null && astCDeclaratorInfo.AstCDeclarationInfo != null
				&& astCDeclaratorInfo.AstCDeclarationInfo.DeclarationSpecifiers != null)
			{
				returnType = GetReturnType(astCDeclaratorInfo.Pointer, astCDeclaratorInfo.AstCDeclarationInfo.DeclarationSpecifiers);
			}

			if (astCDeclaratorInfo != null && astCDeclaratorInfo.AstCDeclarationInfo != null)
			{
				// The body region spans the whole declaration location passed in, which for a
				// definition covers the entire definition.
				bodyRegion = LocationToRegion(astCDeclaratorInfo.AstCDeclarationInfo.Location);
			}
			
            // The header region ends at the first closing parenthesis; see
            // GetFunctionDeclarationRegion.
            DomRegion functionRegion = GetFunctionDeclarationRegion(functionDeclarator.Location);

            // An unnamed declarator produces no method.
            if (functionDeclarator.DirectDeclarator == null ||
                functionDeclarator.DirectDeclarator.Name == null)
            {
                return null;
            }

			IUttMethod method = new UttMethod(functionDeclarator.DirectDeclarator.Name, returnType,
					ModifierEnum.Public, functionRegion, bodyRegion, _unit.RootClass);

			FillMethodParameters(method, functionDeclarator, astCDeclaratorInfo);

            return method;
        }

		private void FillMethodParameters(IMethod method, AstCFunctionDeclarator functionDeclarator,
			AstCDeclaratorInfo astCDeclaratorInfo)
		{
			if (functionDeclarator.ParameterList == null || astCDeclaratorInfo == null)
				return;
			foreach (AstCParameterDeclaration decl in functionDeclarator.ParameterList.ParamsDecl)
			{
				if (decl == null)
					continue;
				AstCDeclarator declarator = decl.Declarator;
				// Pointer levels are applied first, then an array declarator wraps the result, so
				// `char *argv[]` becomes an array of char references.
				IReturnType returnType = GetReturnType(declarator == null ? null : declarator.Pointer, decl.DeclarationSpecifiers);
				if (declarator != null && declarator.DirectDeclarator is AstCArrayDeclarator)
					returnType = new ArrayReturnType(_unit.ProjectContent, returnType,
						(declarator.DirectDeclarator as AstCArrayDeclarator).Dimention);
				// A parameter without a declarator, as in `int f(int)`, gets an empty name;
				// otherwise the name is trimmed.
				IParameter parameter = new DefaultParameter(declarator == null ? string.Empty : 
					declarator.DirectDeclarator.Name.Trim(),
					returnType, DomRegion.Empty);
				method.Parameters.Add(parameter);
			}
		}


	    private static DomRegion GetFunctionDeclarationRegion(AnsiCLocation location)
	    {
	        if (location == null)
            {
                return DomRegion.Empty;
            }

	        string locationString = location.ToString();

            if (string.IsNullOrWhiteSpace(locationString))
            {
                return DomRegion.Empty;
            }

            int col = 0, row = 0;
            foreach (char ch in locationString)
            {
                if (ch == '\r')
                {
                    continue;
                }

                if (ch == '\n')
                {
                    row++;
                    col = 0;
                    continue;
                }

                col++;
                if (ch == ')')
                {
                    break;
                }
            }

            // Columns are shifted by one to match the 1-based columns used by DomRegion. The end
            // is placed just past the first ')' in the location text, so the region covers only
            // the declarator header up to its closing parenthesis, not the body. On a later line
            // the column counts from the line start.
            return new DomRegion(location.StartLine, location.StartColumn + 1, location.StartLine + row,
                                 (row == 0 ? location.StartColumn : 0) + col + 1);
        }

	    private static DomRegion LocationToRegion(AnsiCLocation location)
		{
			if (location == null)
				return DomRegion.Empty;
			// Both columns are shifted by one to the 1-based columns used by DomRegion; lines are
			// kept as they are.
			return new DomRegion(location.StartLine, location.StartColumn + 1, location.EndLine, location.EndColumn + 1);
		}

		private static IReturnType GetSpecifiersType(AstCDeclarationSpecifiers declarationSpecifiers)
		{
			IList<AstCTypeSpecifier> astSpecifiers = declarationSpecifiers.TypeSpecifiers;
			// Specifier names are joined with single spaces, so "unsigned" and "int" give
			// "unsigned int" for the lookup. Null entries are skipped, and an empty result falls
			// back to the default function type.
			if (astSpecifiers.Count == 0)
				return VugenCReturnType.DefaultFunctionType;
			StringBuilder builder = new StringBuilder();
			foreach (AstCTypeSpecifier t in declarationSpecifiers.TypeSpecifiers)
			{
				if(t == null)
					continue;
				if (builder.Length > 0)
					builder.Append(' ');
				builder.Append(t.AnsiCTypeName);
			}
		    string typeName = builder.ToString();
            return string.IsNullOrEmpty(typeName) ?
                VugenCReturnType.DefaultFunctionType : VugenCReturnType.GetReturnType(typeName);
		}

		private static IReturnType GetReturnType(AstCPointerDeclarator pointer, AstCDeclarationSpecifiers declarationSpecifiers)
		{
			// Missing specifiers give void, not the default function type used elsewhere.
			if (declarationSpecifiers == null)
				return VugenCReturnType.VoidType;
			IReturnType returnType = GetSpecifiersType(declarationSpecifiers);
			if (pointer == null)
				return returnType;
			IReturnType currentReturnType = returnType;
			// Each pointer level wraps the type once more, so a pointer with Level 2 over char
			// yields a reference to a reference to char.
			for (int i = 0; i < pointer.Level; i++)
			{
				currentReturnType = new ReferenceReturnType(currentReturnType);
			}
			return currentReturnType;
		}
	}
}

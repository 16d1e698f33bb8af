/* ANSI C grammar of AnsiCParser (GPPG), after the C89/C99 standard grammar, with old-style (K&R)
   function definitions. Typedef names come from the scanner as TYPE_NAME. Every semantic value is an
   IAstCNode; the helpers are in AnsiCParser.cs. */
%namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser
%parsertype AnsiCParser
%visibility internal
%partial
%tokentype Tokens
%YYSTYPE IAstCNode
%YYLTYPE AnsiCLocation

%token IDENTIFIER TYPE_NAME CONSTANT STRING_LITERAL SIZEOF
%token PTR_OP INC_OP DEC_OP LEFT_OP RIGHT_OP LE_OP GE_OP EQ_OP NE_OP AND_OP OR_OP ASSIGN_OP
%token STORAGE_CLASS BASIC_TYPE TYPE_QUALIFIER INLINE STRUCT UNION ENUM ELLIPSIS
%token CASE DEFAULT IF ELSE SWITCH WHILE DO FOR GOTO CONTINUE BREAK RETURN

%nonassoc LOWER_THAN_ELSE
%nonassoc ELSE

%start translation_unit

%%

primary_expression
	: IDENTIFIER
	| CONSTANT
	| string_literal                    { Strings.Add((AstCStringLiteral)$1); }
	| '(' expression ')'                { $$ = $2; }
	;

string_literal
	: STRING_LITERAL
	| string_literal STRING_LITERAL     { ((AstCStringLiteral)$1).Append((AstCStringLiteral)$2); }
	;

postfix_expression
	: primary_expression
	| postfix_expression '[' expression ']'                 { $$ = Expr(@$, $1, $3); }
	| postfix_expression '(' ')'                            { $$ = new AstCFunctionCall($1, null, @$); }
	| postfix_expression '(' argument_expression_list ')'   { $$ = new AstCFunctionCall($1, (AstCNodeList)$3, @$); }
	| postfix_expression '.' member                         { $$ = Expr(@$, $1, $3); }
	| postfix_expression PTR_OP member                      { $$ = Expr(@$, $1, $3); }
	| postfix_expression INC_OP                             { $$ = Expr(@$, $1); }
	| postfix_expression DEC_OP                             { $$ = Expr(@$, $1); }
	| '(' type_name ')' '{' initializer_list '}'            { $$ = Expr(@$, $5); }
	| '(' type_name ')' '{' initializer_list ',' '}'        { $$ = Expr(@$, $5); }
	;

member
	: IDENTIFIER
	| TYPE_NAME
	;

argument_expression_list
	: assignment_expression                                 { $$ = new AstCNodeList($1); }
	| argument_expression_list ',' assignment_expression    { $1.AddChild($3); }
	;

unary_expression
	: postfix_expression
	| INC_OP unary_expression           { $$ = Expr(@$, $2); }
	| DEC_OP unary_expression           { $$ = Expr(@$, $2); }
	| unary_operator cast_expression    { $$ = Expr(@$, $1, $2); }
	| SIZEOF unary_expression           { $$ = Expr(@$, $2); }
	| SIZEOF '(' type_name ')'          { $$ = Expr(@$); }
	;

unary_operator
	: '&'   { $$ = new AstCUnaryOperator(AstCUnaryOperator.UnaryOp.And); }
	| '*'   { $$ = new AstCUnaryOperator(AstCUnaryOperator.UnaryOp.Times); }
	| '+'   { $$ = new AstCUnaryOperator(AstCUnaryOperator.UnaryOp.Plus); }
	| '-'   { $$ = new AstCUnaryOperator(AstCUnaryOperator.UnaryOp.Minus); }
	| '~'   { $$ = new AstCUnaryOperator(AstCUnaryOperator.UnaryOp.Not); }
	| '!'   { $$ = new AstCUnaryOperator(AstCUnaryOperator.UnaryOp.Lnot); }
	;

cast_expression
	: unary_expression
	| '(' type_name ')' cast_expression     { $$ = Expr(@$, $4); }
	;

multiplicative_expression
	: cast_expression
	| multiplicative_expression '*' cast_expression     { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.Multiply, $3); }
	| multiplicative_expression '/' cast_expression     { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.Divide, $3); }
	| multiplicative_expression '%' cast_expression     { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.Mod, $3); }
	;

additive_expression
	: multiplicative_expression
	| additive_expression '+' multiplicative_expression { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.Plus, $3); }
	| additive_expression '-' multiplicative_expression { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.Minus, $3); }
	;

shift_expression
	: additive_expression
	| shift_expression LEFT_OP additive_expression      { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.LeftShift, $3); }
	| shift_expression RIGHT_OP additive_expression     { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.RightShift, $3); }
	;

relational_expression
	: shift_expression
	| relational_expression '<' shift_expression        { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.Less, $3); }
	| relational_expression '>' shift_expression        { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.Greater, $3); }
	| relational_expression LE_OP shift_expression      { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.LessEqual, $3); }
	| relational_expression GE_OP shift_expression      { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.GreaterEqual, $3); }
	;

equality_expression
	: relational_expression
	| equality_expression EQ_OP relational_expression   { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.Equal, $3); }
	| equality_expression NE_OP relational_expression   { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.NotEqual, $3); }
	;

and_expression
	: equality_expression
	| and_expression '&' equality_expression            { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.And, $3); }
	;

exclusive_or_expression
	: and_expression
	| exclusive_or_expression '^' and_expression        { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.Xor, $3); }
	;

inclusive_or_expression
	: exclusive_or_expression
	| inclusive_or_expression '|' exclusive_or_expression   { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.Or, $3); }
	;

logical_and_expression
	: inclusive_or_expression
	| logical_and_expression AND_OP inclusive_or_expression { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.LogicalAnd, $3); }
	;

logical_or_expression
	: logical_and_expression
	| logical_or_expression OR_OP logical_and_expression    { $$ = Binary(@$, $1, AstCBinaryOperator.BinaryOp.LogicalOr, $3); }
	;

conditional_expression
	: logical_or_expression
	| logical_or_expression '?' expression ':' conditional_expression  { $$ = Expr(@$, $1, $3, $5); }
	;

assignment_expression
	: conditional_expression
	| unary_expression assignment_operator assignment_expression
		{ $$ = new AstCAssignmentExpression($1, (AstCAssignmentOperator)$2, $3, @$); }
	;

assignment_operator
	: '='           { $$ = new AstCAssignmentOperator(AstCAssignmentOperator.AssignOp.Assign); }
	| ASSIGN_OP
	;

expression
	: assignment_expression
	| expression ',' assignment_expression  { $$ = Expr(@$, $1, $3); }
	;

constant_expression
	: conditional_expression
	;

declaration
	: declaration_specifiers ';'                        { $$ = Declaration(@$, $1, null); }
	| declaration_specifiers init_declarator_list ';'   { $$ = Declaration(@$, $1, $2); }
	;

declaration_specifiers
	: declaration_specifier                             { $$ = Specifiers(null, $1); }
	| declaration_specifiers declaration_specifier      { $$ = Specifiers($1, $2); }
	;

declaration_specifier
	: STORAGE_CLASS
	| type_specifier
	| TYPE_QUALIFIER
	| INLINE
	;

init_declarator_list
	: init_declarator                           { $$ = new AstCNodeList($1); }
	| init_declarator_list ',' init_declarator  { $1.AddChild($3); }
	;

init_declarator
	: declarator                    { $$ = new AstCInitDeclarator((AstCDeclarator)$1, null, @$); }
	| declarator '=' initializer    { $$ = new AstCInitDeclarator((AstCDeclarator)$1, $3, @$); }
	;

type_specifier
	: BASIC_TYPE
	| TYPE_NAME                     { $$ = new AstCTypeSpecifier(AstCTypeSpecifier.CType.TypeName, ((AstCIdentifier)$1).Name); }
	| struct_or_union_specifier
	| enum_specifier
	;

struct_or_union_specifier
	: struct_or_union tag '{' struct_declaration_list '}'   { $$ = Tagged($1, $2); }
	| struct_or_union '{' struct_declaration_list '}'       { $$ = Tagged($1, null); }
	| struct_or_union tag                                   { $$ = Tagged($1, $2); }
	;

struct_or_union
	: STRUCT                        { $$ = new AstCIdentifier("struct", @$); }
	| UNION                         { $$ = new AstCIdentifier("union", @$); }
	;

tag
	: IDENTIFIER
	| TYPE_NAME
	;

struct_declaration_list
	: struct_declaration
	| struct_declaration_list struct_declaration
	;

struct_declaration
	: specifier_qualifier_list ';'
	| specifier_qualifier_list struct_declarator_list ';'
	;

specifier_qualifier_list
	: type_specifier                                    { $$ = Specifiers(null, $1); }
	| TYPE_QUALIFIER                                    { $$ = Specifiers(null, $1); }
	| specifier_qualifier_list type_specifier           { $$ = Specifiers($1, $2); }
	| specifier_qualifier_list TYPE_QUALIFIER           { $$ = Specifiers($1, $2); }
	;

struct_declarator_list
	: struct_declarator
	| struct_declarator_list ',' struct_declarator
	;

struct_declarator
	: declarator
	| ':' constant_expression
	| declarator ':' constant_expression
	;

enum_specifier
	: ENUM '{' enumerator_list '}'          { $$ = Tagged(new AstCIdentifier("enum", @1), null); }
	| ENUM '{' enumerator_list ',' '}'      { $$ = Tagged(new AstCIdentifier("enum", @1), null); }
	| ENUM tag '{' enumerator_list '}'      { $$ = Tagged(new AstCIdentifier("enum", @1), $2); }
	| ENUM tag '{' enumerator_list ',' '}'  { $$ = Tagged(new AstCIdentifier("enum", @1), $2); }
	| ENUM tag                              { $$ = Tagged(new AstCIdentifier("enum", @1), $2); }
	;

enumerator_list
	: enumerator
	| enumerator_list ',' enumerator
	;

enumerator
	: IDENTIFIER
	| IDENTIFIER '=' constant_expression
	;

/* A parenthesised declarator with a pointer, as in "int (*cmp)(int a, int b)", keeps its pointer: it
   stays the whole declarator (a pointer variable), and the suffixes and pointer around it, which give
   the type it points to, are dropped. */
declarator
	: pointer direct_declarator     { $$ = $2 is AstCDeclarator ? $2 : new AstCDeclarator((AstCPointerDeclarator)$1, (AstCDirectDeclarator)$2, @$); }
	| direct_declarator             { $$ = $1 is AstCDeclarator ? $1 : new AstCDeclarator(null, (AstCDirectDeclarator)$1, @$); }
	;

direct_declarator
	: IDENTIFIER                                        { $$ = new AstCTypeDeclarator(((AstCIdentifier)$1).Name); }
	| '(' declarator ')'                                { $$ = ((AstCDeclarator)$2).Pointer != null ? $2 : ((AstCDeclarator)$2).DirectDeclarator; }
	| direct_declarator '[' constant_expression ']'     { $$ = $1 is AstCDeclarator ? $1 : new AstCArrayDeclarator((AstCDirectDeclarator)$1, @$); }
	| direct_declarator '[' ']'                         { $$ = $1 is AstCDeclarator ? $1 : new AstCArrayDeclarator((AstCDirectDeclarator)$1, @$); }
	| direct_declarator '(' parameter_type_list ')'     { $$ = $1 is AstCDeclarator ? $1 : new AstCFunctionDeclarator((AstCDirectDeclarator)$1, (AstCParameterList)$3, @$); }
	| direct_declarator '(' identifier_list ')'         { $$ = $1 is AstCDeclarator ? $1 : new AstCFunctionDeclarator((AstCDirectDeclarator)$1, (AstCParameterList)$3, @$); }
	| direct_declarator '(' ')'                         { $$ = $1 is AstCDeclarator ? $1 : new AstCFunctionDeclarator((AstCDirectDeclarator)$1, new AstCParameterList(), @$); }
	;

pointer
	: '*'                                   { $$ = new AstCPointerDeclarator(null, @$); }
	| '*' type_qualifier_list               { $$ = new AstCPointerDeclarator(null, @$); }
	| '*' pointer                           { $$ = new AstCPointerDeclarator((AstCPointerDeclarator)$2, @$); }
	| '*' type_qualifier_list pointer       { $$ = new AstCPointerDeclarator((AstCPointerDeclarator)$3, @$); }
	;

type_qualifier_list
	: TYPE_QUALIFIER
	| type_qualifier_list TYPE_QUALIFIER
	;

parameter_type_list
	: parameter_list                        { $$ = Parameters($1); }
	| parameter_list ',' ELLIPSIS           { $$ = Parameters($1); }
	;

parameter_list
	: parameter_declaration                     { $$ = new AstCNodeList($1); }
	| parameter_list ',' parameter_declaration  { $1.AddChild($3); }
	;

parameter_declaration
	: declaration_specifiers declarator             { $$ = Parameter($1, $2, null); }
	| declaration_specifiers abstract_declarator    { $$ = Parameter($1, null, $2); }
	| declaration_specifiers                        { $$ = Parameter($1, null, null); }
	;

identifier_list
	: IDENTIFIER                        { $$ = new AstCParameterList(); $$.AddChild(Parameter(new AstCDeclarationSpecifiers(), Declarator($1), null)); }
	| identifier_list ',' IDENTIFIER    { $1.AddChild(Parameter(new AstCDeclarationSpecifiers(), Declarator($3), null)); }
	;

type_name
	: specifier_qualifier_list
	| specifier_qualifier_list abstract_declarator
	;

abstract_declarator
	: pointer                               { $$ = new AstCAbstractDeclarator { Pointer = (AstCPointerDeclarator)$1 }; }
	| direct_abstract_declarator            { $$ = new AstCAbstractDeclarator(); }
	| pointer direct_abstract_declarator    { $$ = new AstCAbstractDeclarator { Pointer = (AstCPointerDeclarator)$1 }; }
	;

direct_abstract_declarator
	: '(' abstract_declarator ')'
	| '[' ']'
	| '[' constant_expression ']'
	| direct_abstract_declarator '[' ']'
	| direct_abstract_declarator '[' constant_expression ']'
	| '(' ')'
	| '(' parameter_type_list ')'
	| direct_abstract_declarator '(' ')'
	| direct_abstract_declarator '(' parameter_type_list ')'
	;

initializer
	: assignment_expression
	| '{' initializer_list '}'          { $$ = $2; }
	| '{' initializer_list ',' '}'      { $$ = $2; }
	;

initializer_list
	: initializer                                       { $$ = new AstCNodeList($1); }
	| designation initializer                           { $$ = new AstCNodeList($2); }
	| initializer_list ',' initializer                  { $1.AddChild($3); }
	| initializer_list ',' designation initializer      { $1.AddChild($4); }
	;

designation
	: designator_list '='
	;

designator_list
	: designator
	| designator_list designator
	;

designator
	: '[' constant_expression ']'
	| '.' member
	;

statement
	: labeled_statement
	| compound_statement
	| expression_statement
	| selection_statement
	| iteration_statement
	| jump_statement
	;

labeled_statement
	: IDENTIFIER ':' statement                  { $$ = Statement($3); }
	| CASE constant_expression ':' statement    { $$ = Statement($2, $4); }
	| DEFAULT ':' statement                     { $$ = Statement($3); }
	;

compound_statement
	: '{' '}'                   { $$ = Statement(); }
	| '{' block_item_list '}'   { $$ = Statement($2); }
	;

block_item_list
	: block_item                    { $$ = new AstCBlockItemList(); $$.AddChild($1); }
	| block_item_list block_item    { $1.AddChild($2); }
	;

block_item
	: declaration
	| statement
	;

expression_statement
	: ';'               { $$ = Statement(); }
	| expression ';'    { $$ = Statement($1); }
	;

selection_statement
	: IF '(' expression ')' statement %prec LOWER_THAN_ELSE     { $$ = Statement($3, $5); }
	| IF '(' expression ')' statement ELSE statement            { $$ = Statement($3, $5, $7); }
	| SWITCH '(' expression ')' statement                       { $$ = Statement($3, $5); }
	;

iteration_statement
	: WHILE '(' expression ')' statement                                    { $$ = Statement($3, $5); }
	| DO statement WHILE '(' expression ')' ';'                             { $$ = Statement($2, $5); }
	| FOR '(' expression_statement expression_statement ')' statement       { $$ = Statement($3, $4, $6); }
	| FOR '(' expression_statement expression_statement expression ')' statement    { $$ = Statement($3, $4, $5, $7); }
	| FOR '(' declaration expression_statement ')' statement                { $$ = Statement($3, $4, $6); }
	| FOR '(' declaration expression_statement expression ')' statement     { $$ = Statement($3, $4, $5, $7); }
	;

jump_statement
	: GOTO IDENTIFIER ';'       { $$ = Statement(); }
	| CONTINUE ';'              { $$ = Statement(); }
	| BREAK ';'                 { $$ = Statement(); }
	| RETURN ';'                { $$ = Statement(); }
	| RETURN expression ';'     { $$ = Statement($2); }
	;

translation_unit
	: /* empty */                           { Ast = new AstCTranslationUnit(); }
	| translation_unit external_declaration { if ($2 != null) Ast.AddChild($2); }
	;

external_declaration
	: function_definition
	| declaration
	| ';'                                   { $$ = null; }
	;

function_definition
	: declaration_specifiers declarator declaration_list compound_statement { $$ = FunctionDefinition(@$, $1, $2, $3, $4); }
	| declaration_specifiers declarator compound_statement                  { $$ = FunctionDefinition(@$, $1, $2, null, $3); }
	| declarator declaration_list compound_statement                        { $$ = FunctionDefinition(@$, null, $1, $2, $3); }
	| declarator compound_statement                                         { $$ = FunctionDefinition(@$, null, $1, null, $2); }
	;

declaration_list
	: declaration                       { $$ = new AstCNodeList($1); }
	| declaration_list declaration      { $1.AddChild($2); }
	;

%%

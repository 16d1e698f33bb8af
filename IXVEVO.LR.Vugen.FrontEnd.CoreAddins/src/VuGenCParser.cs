/*
 * Connects a C-language parser for VuGen script files to the editor's parser service. When an
 * editor for a script action becomes active, a background task reparses every action and non-code
 * extra file that the headers manager reports as dirty, unknown or unresolved. Parse handles one
 * file under a per-path lock: code files are read from the editor buffer, and headers first go
 * through the C preprocessor, with dirty open headers copied into a temporary folder. A successful
 * parse builds a fresh compilation unit filled with comments, tag comments, string literals,
 * typedefs and dependencies read from the shared AnsiCParser. A failure keeps the previous unit
 * and reports the parser error in the error pad, while editor text changes mark files dirty and
 * successful parses clear that mark.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.LR.Vugen.Common;
using IXVEVO.LR.Vugen.Common.StringResources;
using IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser;
using IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser.Visitors.CodeCompletion;
using IXVEVO.LR.VuGen.Dom.VuGenC;
using IXVEVO.LR.VuGen.Dom.VuGenC.C;
using IXVEVO.LR.VuGen.ServiceCore.Data.ProjectSystem;
using IXVEVO.LR.VuGen.ServiceCore.Interfaces;
using IXVEVO.Utt.InformationPanes;
using IXVEVO.Utt.Logger;
using IXVEVO.Utt.Parser.Interfaces;
using IXVEVO.Utt.ProjectSystem.ScriptItems;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Editor;
using ICSharpCode.SharpDevelop.Gui;
using ICSharpCode.SharpDevelop.Project;
using IXVEVO.LR.VuGen.ServiceCore;
using IXVEVO.Utt.CodeEditorUtils;
using IXVEVO.Utt.Common;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    /// <summary>
    /// Implements both editor parser interfaces, but callers must not use CanParse or Language:
    /// both CanParse overloads and the Language getter throw NotSupportedException.
    /// </summary>
    internal class VuGenCParser : IUttParser, IParser
    {
        #region Static Init
        /// <summary>
        /// Extensions treated as code files; any other extension, including none, is parsed as a
        /// header. The lookup in IsCodeFile uses default string equality, so it is case-sensitive
        /// and ".C" counts as a header.
        /// </summary>
        private static readonly string[] CodeExtension = { ".c", ".tux" };
        /// <summary>
        /// Runs once for the type, before its first use, and hooks the workbench so that parsing
        /// starts whenever the active view changes.
        /// </summary>
        static VuGenCParser()
        {
            WorkbenchSingleton.Workbench.ActiveViewContentChanged += WorkbenchActiveContentChanged;
        }

        #region ViewContentChanged
        /// <summary>
        /// Only text-editor views take part. When such a view becomes active, its document's
        /// TextChanged event and the view's Disposed event are subscribed. Parsing starts only when
        /// the file is an action of a VuGen script, and it runs on a thread-pool task so the UI
        /// thread does not wait for it.
        /// </summary>
        private static void WorkbenchActiveContentChanged(object sender, EventArgs e)
        {
            IViewContent viewContent = WorkbenchSingleton.Workbench.ActiveViewContent;
            if (viewContent == null || !(viewContent is ITextEditorProvider))
            {
                return;
            }
            UttCodeEditor.GetAvalonTextArea(viewContent).Document.TextChanged += DocumentTextChanged;
            viewContent.Disposed += ViewContentDisposed;

            var fileName = viewContent.PrimaryFileName.ToString();
            var vugenProjectService = VuGenServiceManager.GetService<IVuGenProjectService>();

            var scriptItem = vugenProjectService.GetScriptItemByFilename(fileName);

            if (scriptItem != null)
            {
                var vugenScript = vugenProjectService.GetScriptItemByFilename(fileName).Script as IVuGenScript;
                if (vugenScript != null)
                {
                    var action = vugenScript.GetActionByFileName(fileName);
                    if (action == null) return;

                    // The file name is passed as the task state; GenerateParseInformation then
                    // reparses every stale file of the whole script, not only this one.
                    System.Threading.Tasks.Task.Factory.StartNew(GenerateParseInformation, fileName);
                }
            }
        }


        /// <summary>
        /// Reparses, one after another, each file returned by GetAllCandidatesForParsingInScript;
        /// nothing is done when the path is empty or the script cannot be resolved.
        /// </summary>
        private static void GenerateParseInformation(object fileFullPath)
        {
            var strFileFullPath = fileFullPath as string;
            var allCandidatesForParsing = GetAllCandidatesForParsingInScript(strFileFullPath);

            if (string.IsNullOrEmpty(strFileFullPath) || allCandidatesForParsing == null) return;

            foreach (var filePath in allCandidatesForParsing)
            {
                // Each file is cleared and reparsed while StepService.FileLock is held, and the
                // lock is released after each file so other users of it can run between files.
                SafeLocker.Lock(IXVEVO.LR.VuGen.BackEnd.StepManager.Step.StepService.FileLock);
                try
                {
                    ParserService.ClearParseInformation(filePath);
                    ParserService.ParseFile(filePath);
                }
                finally
                {
                    SafeLocker.UnLock(IXVEVO.LR.VuGen.BackEnd.StepManager.Step.StepService.FileLock);
                }
            }
        }
        #endregion


        /// <summary>
        /// The null-conditional skips views that have no Avalon text area. Marking the file dirty
        /// makes GetAllCandidatesForParsingInScript and ParseHeader treat it as needing a new
        /// parse.
        /// </summary>
        private static void DocumentTextChanged(object sender, EventArgs e)
        {
            // The file marked dirty is the one whose document changed, whichever view is active.
            IViewContent viewContent = WorkbenchSingleton.Workbench.ViewContentCollection.FirstOrDefault(
                view => UttCodeEditor.GetAvalonTextArea(view)?.Document == sender);
            if (viewContent != null)
                HeadersManager.Instance.MarkDirty(viewContent.PrimaryFileName);
        }

        /// <summary>
        /// When the view closes, this undoes both subscriptions made in
        /// WorkbenchActiveContentChanged, so its document no longer reports to DocumentTextChanged.
        /// </summary>
        private static void ViewContentDisposed(object sender, EventArgs eventArgs)
        {
            IViewContent viewContent = sender as IViewContent;
            if (viewContent != null)
            {
                viewContent.Disposed -= ViewContentDisposed;
                UttCodeEditor.GetAvalonTextArea(viewContent).Document.TextChanged -= DocumentTextChanged;
            }
        }

        #endregion


        #region Implementation of IParser

        /// <summary>
        /// The expression finder is built on whatever parse information the parser service holds
        /// for the file at this moment.
        /// </summary>
        public IExpressionFinder CreateExpressionFinder(string fileName)
        {
            return new VuGenCExpressionFinder(ParserService.GetParseInformation(fileName));
        }

        public bool CanParse(string fileName)
        {
            throw new NotSupportedException();
        }

        public bool CanParse(IProject project)
        {
            throw new NotSupportedException();
        }

        public IResolver CreateResolver()
        {
            return new VuGenCResolver();
        }

        /// <summary>
        /// Plain settable storage; nothing in this class reads it.
        /// </summary>
        public string[] LexerTags
        {
            get;
            set;
        }

        public LanguageProperties Language
        {
            get { throw new NotSupportedException(); }
        }
        #endregion

        #region Implementation of IUttParser
        /// <summary>
        /// A single parser instance is reused by every Parse call. Its Error, Ast, Comments,
        /// Strings, Typedefs and Dependencies describe the latest ParserFile run, and InternalParse
        /// and ExtractInformation read them right after that run.
        /// </summary>
        private readonly AnsiCParser _cParser = new AnsiCParser();

        /// <summary>
        /// The unit that Parse returns. After a success InternalParse replaces it with a freshly
        /// built unit; after a failure it keeps its previous content, with the failure flag and the
        /// error set.
        /// </summary>
        private VuGenCCompilationUnit _tempLastCompilationUnit;
        /// <summary>
        /// Returned whenever the C-language parser is turned off in configuration. It is created on
        /// the first such call and returned for every file after that.
        /// </summary>
        private VuGenCCompilationUnit _emptyCompilationUnit;
        /// <summary>
        /// The unit for this path must exist before InternalParse writes to it, and the error pad
        /// is updated only once the parse result is known.
        /// </summary>
        public ICompilationUnit Parse(IProjectContent projectContent, string filePath, ITextBuffer fileContent)
        {
            // One compilation unit is created lazily and reused across calls for the same file.
            // Later parses replace it only when they succeed.
            if (_tempLastCompilationUnit == null || _tempLastCompilationUnit.FileName != filePath)
                _tempLastCompilationUnit = new VuGenCCompilationUnit(projectContent, filePath);

            var configService = VuGenServiceManager.GetService<IVugenConfigurationService>();

            //If no enable the C language parser
            if (!configService.Parser.EnableCLanguageParser)
            {
                if (_emptyCompilationUnit == null)
                    _emptyCompilationUnit = new VuGenCCompilationUnit(projectContent, filePath);

                return _emptyCompilationUnit;
            }

            // LockFile serializes parses of the same path across threads. ReleaseFile runs in the
            // finally block, so the lock is dropped even if parsing throws.
            if (LockFile(filePath))
            {
                try
                {
                    Log.VuGen.Info(String.Format("Start C-language file parsing - {0}", filePath));

                    var success = InternalParse(filePath, projectContent, fileContent);
                    // The flag and the content are set on whatever unit InternalParse left in the
                    // field; after a success that is the newly built unit.
                    _tempLastCompilationUnit.IsLastParsingSucceed = success;
                    _tempLastCompilationUnit.FileContent = fileContent;

                    Log.VuGen.Info(String.Format("End C-language file parsing {0} - {1}", success ? "Successful" : "Failure", filePath));
                }
                finally
                {
                    ReleaseFile(filePath);
                }
            }
            else
            {
                Log.VuGen.Info(String.Format("Locking and parsing file is failed - {0}", filePath));

                _tempLastCompilationUnit.IsLastParsingSucceed = false;
            }

            // Runs on every path where the parser is enabled, including a failed lock, so the
            // error pad follows the latest result.
            UpdateErrorPad(_tempLastCompilationUnit);
            return _tempLastCompilationUnit;
        }

        /// <summary>
        /// First removes this file's earlier entries from the "VuGen.Parser" category through an
        /// asynchronous UI-thread call. Then, only for a failed parse that carries an error, it
        /// adds one error task through a synchronous UI-thread call, creating the category the
        /// first time it is needed.
        /// </summary>
        private static void UpdateErrorPad(VuGenCCompilationUnit tempLastCompilationUnit)
        {
            if (tempLastCompilationUnit == null) return;

            WorkbenchSingleton.SafeThreadAsyncCall(() =>
                {
                    if (UttErrorService.Instance.CategoryExists("VuGen.Parser"))
                    {
                        var fileName = FileName.Create(tempLastCompilationUnit.FileName);
                        UttErrorService.Instance.Clear(t => t.Category.Name.Equals("VuGen.Parser") && t.FileName.Equals(fileName));
                    }
                }
            );

            // Successful parses, and failures that recorded no error, stop after the clearing
            // step.
            if (tempLastCompilationUnit.IsLastParsingSucceed || tempLastCompilationUnit.ParserError == null) return;

            WorkbenchSingleton.SafeThreadCall(() =>
                {
                    var parserCategory = UttErrorService.Instance.GetCategory("VuGen.Parser")
                                             ?? UttErrorService.Instance.AddCategory("VuGen.Parser", GeneratingStrings.ParserErrors_Category, "");

                    //Add error to error pad
                    var task = new IXVEVO.Utt.InformationPanes.Task(
                        FileName.Create(tempLastCompilationUnit.FileName),
                        tempLastCompilationUnit.ParserError.Description,
                        tempLastCompilationUnit.ParserError.Column,
                        tempLastCompilationUnit.ParserError.Line,
                        TaskType.Error,
                        parserCategory);

                    UttErrorService.Instance.AddTask(task);
                }
            );
        }

        /// <summary>
        /// Chooses the code or the header path. On success it swaps in a new unit from
        /// ExtractInformation. On failure the old unit stays, the file's types are dropped from the
        /// headers manager, the compound-class flag is reset and the parser's error is copied for
        /// the error pad.
        /// </summary>
        private bool InternalParse(string filePath, IProjectContent projectContent, ITextBuffer fileContent)
        {

            // Just to be sure, clean list
            if (_tempLastCompilationUnit.Typedefs != null)
                _tempLastCompilationUnit.Typedefs.Clear();

            bool success = IsCodeFile(filePath) ? ParseCode(filePath, fileContent) : ParseHeader(projectContent, filePath);

            if (success)
                _tempLastCompilationUnit = ExtractInformation(projectContent, filePath);


            else
            {
                HeadersManager.Instance.ClearDefinedTypes(filePath);
                _tempLastCompilationUnit.RootClass.HasCompoundClass = false;
                _tempLastCompilationUnit.ParserError = _cParser.Error;
            }

            return success;
        }

        /// <summary>
        /// Parses the editor's current text rather than the file on disk. The text is converted
        /// with Encoding.Default into a read-only stream, and any exception from the parser counts
        /// as a failure.
        /// </summary>
        private bool ParseCode(string filePath, ITextBuffer fileContent)
        {
            bool success;
            byte[] contentArray = Encoding.Default.GetBytes(fileContent.Text);

            using (MemoryStream content = new MemoryStream(contentArray, 0, contentArray.Length, false))
            {
                try
                {
                    success = _cParser.ParserFile(filePath, content);
                }
                catch
                {
                    success = false;
                }
            }

            // Only a success clears the dirty mark; after a failure the file stays dirty and
            // remains a candidate for reparsing.
            if (success)
                HeadersManager.Instance.UnMarkDirty(filePath);

            return success;
        }

        private bool ParseHeader(IProjectContent projectContent, string filePath)
        {
            bool success;
            var oldParseInf = ParserService.GetExistingParseInformation(projectContent, filePath);
            var headersManager = HeadersManager.Instance;

            // If the header is already known to the headers manager, has no unparsed edits and has
            // parse information, the previous result is reused without parsing again.
            if (headersManager.DoesExist(filePath) && !headersManager.IsDirty(filePath) && oldParseInf != null && oldParseInf.CompilationUnit != null)
            {
                // The reused result is the success flag of the stored unit, which must be a
                // VuGenCompilationUnit or the cast throws.
                success = ((VuGenCompilationUnit)oldParseInf.CompilationUnit).IsLastParsingSucceed;
            }
            else
            {
                // Before a fresh parse the header's previously defined types are dropped. The
                // dirty mark is then set or cleared to match the outcome, so a failed header is
                // tried again later.
                HeadersManager.Instance.ClearDefinedTypes(filePath);
                success = GenerateHeader(filePath);
                if (success)
                    HeadersManager.Instance.UnMarkDirty(filePath);
                else
                    headersManager.MarkDirty(filePath);
            }
            return success;
        }

        /// <summary>
        /// Preprocesses the header into pre_&lt;name&gt; next to it and parses that output. When
        /// the header itself is open with unsaved edits, the preprocessor reads its copy in the
        /// include folder instead of the file on disk. Example: for C:\s\a.h the output is
        /// C:\s\pre_a.h, and a dirty copy would be C:\s\Preprocessor\a.h.
        /// </summary>
        private bool GenerateHeader(string filePath)
        {
            bool success;
            string directoryPath = Path.GetDirectoryName(filePath);
            string filename = Path.GetFileName(filePath);

            // A path without a directory or file name part fails here, before any folder or file
            // is created.
            if (string.IsNullOrEmpty(directoryPath) || string.IsNullOrEmpty(filename)) return false;

            string includeFolder = CreatePreprocessorFolder(filePath);
            string preProcessedFile = Path.Combine(directoryPath, string.Format("pre_{0}", filename));

            // The opened-file lookup goes through the workbench thread helper because this method
            // can run on a background task.
            var currentFile = WorkbenchSingleton.SafeThreadFunction(FileService.GetOpenedFile, filePath);
            var parentFilePath = (currentFile != null && currentFile.IsDirty) ? Path.Combine(includeFolder, filename) : filePath;

            // The temporary files are removed even when the preprocessor or the read fails.
            try
            {
                CPreprocessor.Run(parentFilePath, preProcessedFile, includeFolder, new List<string>() { directoryPath }, true, true, true);
                using (FileStream fs = File.OpenRead(preProcessedFile))
                using (MemoryStream content = new MemoryStream())
                {
                    // The buffer is sized to the file length and filled directly, while the stream
                    // position stays at zero, so the parser reads from the start of the
                    // preprocessed text.
                    content.SetLength(fs.Length);

                    fs.Read(content.GetBuffer(), 0, (int)fs.Length);
                    try
                    {
                        success = _cParser.ParserFile(preProcessedFile, content);
                    }
                    catch
                    {
                        success = false;
                    }
                }
            }
            finally
            {
                try
                {
                    // The folder is deleted only when it is the temporary Preprocessor folder.
                    // When no dirty header was copied it is the script's own folder and must stay.
                    if (!includeFolder.Equals(directoryPath))
                        Directory.Delete(includeFolder, true);

                    if (File.Exists(preProcessedFile))
                        File.Delete(preProcessedFile);
                }
                catch (IOException ioe)
                {
                    // An IOException during cleanup is only logged, so it does not replace the
                    // parse result.
                    Log.VuGen.Warn(ExceptionFormatter.FormatException("Cannot remove files: ", ioe));
                }
            }

            return success;
        }

        /// <summary>
        /// Writes the editor text of every script header that is open with unsaved changes into a
        /// Preprocessor subfolder, so the preprocessor sees those edits. Returns that subfolder
        /// when at least one header was written, and otherwise the file's own folder. Headers
        /// without unsaved edits are not copied.
        /// </summary>
        private static string CreatePreprocessorFolder(string filePath)
        {
            string originalIncludeFolder = Path.GetDirectoryName(filePath);
            string filename = Path.GetFileName(filePath);
            if (string.IsNullOrEmpty(originalIncludeFolder) || string.IsNullOrEmpty(filename)) return originalIncludeFolder;

            bool createdFolder = false;
            var includeFolder = Path.Combine(originalIncludeFolder, "Preprocessor");
            IEnumerable<string> allHeaderFiles = GetAllHeaderFiles(filePath);

            foreach (var headerPath in allHeaderFiles)
            {
                var headerFile = Path.GetFileName(headerPath);
                if (string.IsNullOrEmpty(headerFile)) continue;

                var filePathInTempIncludeFolder = Path.Combine(includeFolder, headerFile);
                var file = WorkbenchSingleton.SafeThreadFunction(FileService.GetOpenedFile, headerPath);
                if ((file != null && file.IsDirty))
                {
                    if (!Directory.Exists(includeFolder))
                    {
                        Directory.CreateDirectory(includeFolder);
                    }
                    // The folder counts as used from this point on even if no text turns out to be
                    // available, in which case the copy is written empty.
                    createdFolder = true;

                    // Passing false overwrites any copy left behind by an earlier run.
                    using (StreamWriter streamWriter = new StreamWriter(filePathInTempIncludeFolder, false, VuGenEncodingUtil.DefaultScriptFileEncoding))
                    {
                        var textBuffer = ParserService.GetParseableFileContent(headerPath);
                        if (textBuffer != null)
                        {
                            streamWriter.Write(textBuffer.Text);
                            streamWriter.Flush();
                        }
                    }
                }
            }
            if (!createdFolder) return originalIncludeFolder;
            return includeFolder;
        }


        /// <summary>
        /// Collects the script's extra files whose extension is not .c or .tux. An unknown file or
        /// a script that is not a VuGen script gives an empty list.
        /// </summary>
        private static IEnumerable<string> GetAllHeaderFiles(string filePath)
        {
            IList<string> headerFiles = new List<string>();
            var vugenProjectService = VuGenServiceManager.GetService<IVuGenProjectService>();
            var scriptItem = vugenProjectService.GetScriptItemByFilename(filePath);

            if (scriptItem == null) return headerFiles;

            var vugenScript = scriptItem.Script as IVuGenScript;
            if (vugenScript != null)
            {
                var headerScriptItems = vugenScript.GetExtraFiles(false);
                foreach (var headerScriptItem in headerScriptItems)
                {
                    var path = headerScriptItem.FullFileName;
                    if (!IsCodeFile(path))
                        headerFiles.Add(path);
                }
            }

            return headerFiles;
        }

        /// <summary>
        /// Builds a new unit from the state of the parse that just succeeded. Only code files get
        /// the code-completion pass over the AST, while comments, tag comments, strings and
        /// dependencies are gathered for every file. HandleTagComments must follow HandleComments
        /// because it scans the unit's Comments.
        /// </summary>
        private VuGenCCompilationUnit ExtractInformation(IProjectContent projectContent, string filePath)
        {
            var compilationUnit = new VuGenCCompilationUnit(projectContent, filePath);

            // Compute compilation table for code file
            if (IsCodeFile(filePath))
            {
                var vugenCodeCompletionVisitor = new VugenCodeCompletionVisitor(compilationUnit);
                _cParser.Ast.Accept(vugenCodeCompletionVisitor, null);
            }

            HandleComments(compilationUnit);
            HandleTagComments(compilationUnit);
            HandleStrings(compilationUnit);
            // Typedefs are stored, on the unit and in the headers manager, only when they differ
            // from what the headers manager already holds for this file.
            if (TypeDefinitionChanged(compilationUnit))
            {
                HandleTypeDeclarations(compilationUnit);
            }
            HandleFileDependencies(compilationUnit);
            // Clearing the error keeps UpdateErrorPad from reporting an old error for this unit.
            compilationUnit.ParserError = null;
            return compilationUnit;
        }

        /// <summary>
        /// Example: "Action.c" gives ".c", which is listed, so true; "globals.h" gives false; a
        /// name with no extension gives false.
        /// </summary>
        private static bool IsCodeFile(string filePath)
        {
            var extension = Path.GetExtension(filePath);
            if (string.IsNullOrEmpty(extension) || !CodeExtension.Contains(extension))
                return false;

            return true;
        }

        /// <summary>
        /// Replaces the file's direct dependencies in the headers manager with those the parser
        /// collected in this run; the parser's list is copied before iterating.
        /// </summary>
        private void HandleFileDependencies(VuGenCCompilationUnit compilationUnit)
        {
            var lastDependencies = new List<string>(_cParser.Dependencies);
            var parsedFile = compilationUnit.FileName;
            HeadersManager.Instance.RemoveDirectDependencies(parsedFile);
            foreach (string dependency in lastDependencies)
            {
                HeadersManager.Instance.AddDependency(parsedFile, dependency);
            }
        }

        /// <summary>
        /// A count check followed by a one-way membership test. Example: old {A,B} and new {B,A}
        /// gives false; new {A,C} gives true. With duplicates, old {A,A,B} and new {A,B,B} have the
        /// same count and every new name is found, so the result is false.
        /// </summary>
        private bool TypeDefinitionChanged(VuGenCCompilationUnit compilationUnit)
        {
            var newTypedefs = new List<string>(_cParser.Typedefs);
            IList<string> oldTypedefs = HeadersManager.Instance.GetIncludeFileTypes(compilationUnit.FileName);
            if (newTypedefs.Count != oldTypedefs.Count)
            {
                return true;
            }

            return newTypedefs.Any(newTypedef => !oldTypedefs.Contains(newTypedef));
        }

        /// <summary>
        /// Copies the parser's typedef names into a new list that the unit and the headers manager
        /// then share.
        /// </summary>
        private void HandleTypeDeclarations(VuGenCCompilationUnit compilationUnit)
        {
            var tds = new List<string>(_cParser.Typedefs.Count);
            tds.AddRange(_cParser.Typedefs);
            compilationUnit.Typedefs = tds;
            HeadersManager.Instance.SetDefinedTypes(compilationUnit.FileName, tds);
        }

        private void HandleComments(VuGenCCompilationUnit compilationUnit)
        {
            var comments = new List<IComment>(_cParser.Comments.Count);
            foreach (AstCComment comment in _cParser.Comments)
            {
                if (comment != null)
                {
                    comments.Add(new DefaultComment(comment.IsBlockComment, String.Empty, comment.CommentText,
                                                    new DomRegion(
                                                        comment.Location.StartLine, comment.Location.StartColumn,
                                                        comment.Location.EndLine, comment.Location.EndColumn)));
                    if (comment.IsBlockComment && comment.CommentText.Contains("\n"))
                    {
                        string foldText = String.Format("/*{0}", comment.CommentText.Split('\n')[0]);
                        var foldingRegion = new DomRegion(
                            comment.Location.StartLine, comment.Location.StartColumn + 1 - 2,
                            comment.Location.EndLine, comment.Location.EndColumn + 1 + 2);
                        compilationUnit.FoldingRegions.Add(new FoldingRegion(foldText, foldingRegion));
                    }
                }
            }

            compilationUnit.Comments = comments;
        }

        private void HandleTagComments(VuGenCCompilationUnit compilationUnit)
        {
            string[] tags = ParserService.TaskListTokens;

            try
            {
                compilationUnit.TagComments.Clear();
                foreach (IComment comment in compilationUnit.Comments)
                {
                    string commentText = comment.CommentText;
                    int pos = commentText.Length;
                    int tagIndex = -1;
                    for (int i = 0; i < tags.Length; ++i)
                    {
                        string tag = tags[i];
                        int x = commentText.IndexOf(tag);
                        if (x >= 0 && x < pos)
                        {
                            bool isValid = x == 0 || !(char.IsLetterOrDigit(commentText[x - 1]) || commentText[x - 1] == '_');
                            if (isValid)
                            {
                                int end = x + tag.Length;
                                isValid = commentText.Length == end || !(char.IsLetterOrDigit(commentText[end]) || commentText[end] == '_');
                                if (isValid)
                                {
                                    pos = x;
                                    tagIndex = i;
                                }
                            }
                        }
                    }

                    if (tagIndex >= 0)
                    {
                        var tag = tags[tagIndex];
                        commentText = commentText.Substring(pos + tag.Length);
                        // When the remaining text opens a block comment, it is cut at the first
                        // closing marker, if there is one.
                        if (commentText.StartsWith(@"/*"))
                        {
                            int x = commentText.IndexOf(@"*/");
                            if (x >= 0)
                                commentText = commentText.Substring(0, x);
                        }
                        compilationUnit.TagComments.Add(new TagComment(tag, comment.Region, commentText));
                    }
                }
            }
            catch
            {
                // Any failure while scanning discards every tag comment of the unit, not only the
                // one being processed.
                compilationUnit.TagComments.Clear();
            }
        }

        /// <summary>
        /// Copies each string literal found by the parser, together with its region, into the unit.
        /// </summary>
        private void HandleStrings(VuGenCCompilationUnit compilationUnit)
        {
            var strings = new List<ICString>(_cParser.Strings.Count);
            foreach (AstCStringLiteral string_literal in _cParser.Strings)
            {
                strings.Add(new DefaultCString(string_literal.Literal,
                                                new DomRegion(
                                                    string_literal.Location.StartLine, string_literal.Location.StartColumn,
                                                    string_literal.Location.EndLine, string_literal.Location.EndColumn)));
            }

            compilationUnit.StringLiterals = strings;
        }

        public string ParserId
        {
            get
            {
                return "VuGenCParser";
            }
        }

        #endregion

        #region Helper Functions


        /// <summary>
        /// Returns the script's actions, followed by its non-code extra files, keeping only those
        /// the headers manager reports as dirty, with a dirty dependency, unknown, or unresolved.
        /// Returns null when the project service, the script item or the VuGen script is
        /// unavailable. Actions are kept whatever their extension, while extra .c and .tux files
        /// are left out.
        /// </summary>
        public static IList<string> GetAllCandidatesForParsingInScript(string fileName)
        {
            var vugenProjectService = VuGenServiceManager.GetService<IVuGenProjectService>();
            if (vugenProjectService == null) return null;

            var scriptItem = vugenProjectService.GetScriptItemByFilename(fileName);
            if (scriptItem == null || scriptItem.Script == null) return null;

            var vugenScript = scriptItem.Script as IVuGenScript;
            if (vugenScript == null) return null;


            var actions = vugenScript.GetActions(true);

            var headersManager = HeadersManager.Instance;

            IList<string> parseableCandidates = actions.Select(action => action.FullFileName)
                .Where(name => (headersManager.IsDirty(name) || headersManager.HasDirtyDependency(name) || !headersManager.DoesExist(name) || !headersManager.IsResolved(name))).ToList();

            var extraFiles = vugenScript.GetExtraFiles(true);
            // It's PERHAPS more important to preprocess actions rather then extra files.

            parseableCandidates.AddRange(
                    extraFiles.Select(extraFile => extraFile.FullFileName)
                    .Where(name => !IsCodeFile(name))
                    .Where(name => (headersManager.IsDirty(name) || headersManager.HasDirtyDependency(name) || !headersManager.DoesExist(name) || !headersManager.IsResolved(name))));

            return parseableCandidates;
        }



        /// <summary>
        /// Reference-counted lock object for one path. The counter counts threads that have called
        /// LockFile and not yet ReleaseFile, including threads that are still waiting, and ToString
        /// returns the path.
        /// </summary>
        private class FileLocker
        {
            private readonly string _lockedFile;
            private int _counter;

            public FileLocker(string lockedFile)
            {
                _lockedFile = lockedFile;
                _counter = 0;
            }

            public void Add()
            {
                _counter++;
            }

            public int Release()
            {
                return --_counter;
            }

            public override string ToString()
            {
                return _lockedFile;
            }
        }

        /// <summary>
        /// Maps each path to its locker; it is read and changed only while holding Sync.
        /// </summary>
        private static readonly IDictionary<string, FileLocker> LockFiles = new Dictionary<string, FileLocker>();

        private static readonly object Sync = new object();

        /// <summary>
        /// Must follow a matching LockFile for the same path, or the dictionary lookup throws
        /// KeyNotFoundException. The entry is removed only when the count reaches zero, so threads
        /// still waiting keep using the same object.
        /// </summary>
        private static void ReleaseFile(string filePath)
        {
            int counter;
            lock (Sync)
            {
                SafeLocker.UnLock(LockFiles[filePath]);
                counter = LockFiles[filePath].Release();

                if (counter == 0)
                {
                    LockFiles.Remove(filePath);
                }
            }
        }

        /// <summary>
        /// The count is raised under Sync before waiting, so ReleaseFile cannot remove the entry
        /// while this thread waits. The wait happens outside Sync, so parses of other paths are not
        /// blocked. Example: two parses of a.c give a count of 2, and the first release drops it to
        /// 1 and keeps the entry.
        /// </summary>
        private static bool LockFile(string filePath)
        {
            FileLocker fileLocker;
            lock (Sync)
            {
                if (!LockFiles.ContainsKey(filePath))
                {
                    LockFiles.Add(filePath, new FileLocker(filePath));
                }

                fileLocker = LockFiles[filePath];
                fileLocker.Add();
            }

            SafeLocker.Lock(fileLocker);

            return true;
        }

        #endregion
    }
}

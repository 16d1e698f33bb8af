// Stand-in for the SharpDevelop workbench services the C script add-in calls (ICSharpCode.SharpDevelop):
// file names, text buffers, the parser interface, the parser service (runs the parser that an add-in
// manifest registers for the file's extension under /Workspace/Parser and keeps the result per file; a
// parser's failure goes to the exception handler), the file service's opened files, and the AddRange
// extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Editor;
using ICSharpCode.SharpDevelop.Gui;
using ICSharpCode.SharpDevelop.Project;
using IXVEVO.Utt.ErrorHandling;

namespace ICSharpCode.SharpDevelop
{
    /// <summary>A full file path, compared by value.</summary>
    public sealed class FileName : IEquatable<FileName>
    {
        private readonly string _path;

        public FileName(string path) { _path = Path.GetFullPath(path); }

        public static FileName Create(string path) => string.IsNullOrEmpty(path) ? null : new FileName(path);

        public static implicit operator string(FileName fileName) => fileName?._path;

        public bool Equals(FileName other) => other != null && string.Equals(_path, other._path, StringComparison.Ordinal);
        public override bool Equals(object obj) => Equals(obj as FileName);
        public override int GetHashCode() => _path.GetHashCode();
        public override string ToString() => _path;
    }

    public interface ITextBuffer
    {
        string Text { get; }
    }

    public class StringTextBuffer : ITextBuffer
    {
        public StringTextBuffer(string text) { Text = text; }
        public string Text { get; }
    }

    public interface IParser
    {
        string[] LexerTags { get; set; }
        LanguageProperties Language { get; }
        IExpressionFinder CreateExpressionFinder(string fileName);
        bool CanParse(string fileName);
        bool CanParse(IProject project);
        ICompilationUnit Parse(IProjectContent projectContent, string fileName, ITextBuffer fileContent);
        IResolver CreateResolver();
    }

    public class ParseInformationEventArgs : EventArgs
    {
        public ParseInformationEventArgs(string fileName, ParseInformation newParseInformation)
        {
            FileName = fileName; NewParseInformation = newParseInformation;
        }
        public string FileName { get; }
        public ParseInformation NewParseInformation { get; }
    }

    /// <summary>
    /// Parses files with the parser registered for their extension (codons under /Workspace/Parser with
    /// "supportedextensions" and "class"). Each file keeps its own parser instance and its latest
    /// ParseInformation; all units go into one project content.
    /// </summary>
    public static class ParserService
    {
        public const string ParserPath = "/Workspace/Parser";

        private sealed class FileEntry
        {
            public IParser Parser;
            public ParseInformation Info;
        }

        private static readonly Dictionary<string, FileEntry> Entries = new Dictionary<string, FileEntry>(StringComparer.Ordinal);

        private static readonly IProjectContent CurrentProjectContent = new DefaultProjectContent();

        public static string[] TaskListTokens { get; set; } = { "TODO", "FIXME", "HACK", "UNDONE" };

        /// <summary>Raised after every parse, on the thread that parsed.</summary>
        public static event EventHandler<ParseInformationEventArgs> ParseInformationUpdated;

        private static FileEntry GetEntry(string fileName)
        {
            fileName = Path.GetFullPath(fileName);
            lock (Entries)
            {
                if (!Entries.TryGetValue(fileName, out var entry))
                    Entries.Add(fileName, entry = new FileEntry());
                return entry;
            }
        }

        /// <summary>A new instance of the parser registered for the file's extension, or null.</summary>
        public static IParser CreateParser(string fileName)
        {
            string ext = Path.GetExtension(fileName);
            foreach (Codon codon in AddInTree.GetTreeNode(ParserPath, false)?.Codons ?? Enumerable.Empty<Codon>())
            {
                string[] extensions = (codon.Properties["supportedextensions"] ?? "").Split(';');
                if (extensions.Any(e => string.Equals(e.Trim(), ext, StringComparison.OrdinalIgnoreCase)))
                    return (IParser)codon.AddIn.CreateObject(codon.Properties["class"]);
            }
            return null;
        }

        /// <summary>The text of an open editor for the file, else the file on disk, else null.</summary>
        public static ITextBuffer GetParseableFileContent(string fileName)
        {
            OpenedFile file = FileService.GetOpenedFile(fileName);
            if (file?.CurrentView is ITextEditorProvider provider)
                return new StringTextBuffer(provider.TextEditor.Document.Text);
            return File.Exists(fileName) ? new StringTextBuffer(File.ReadAllText(fileName)) : null;
        }

        public static ParseInformation ParseFile(string fileName) => ParseFile(fileName, GetParseableFileContent(fileName));

        public static ParseInformation ParseFile(string fileName, ITextBuffer fileContent)
        {
            if (string.IsNullOrEmpty(fileName) || fileContent == null) return null;
            fileName = Path.GetFullPath(fileName);
            FileEntry entry = GetEntry(fileName);
            ParseInformation info;
            lock (entry)
            {
                entry.Parser ??= CreateParser(fileName);
                if (entry.Parser == null) return null;
                ICompilationUnit unit;
                try
                {
                    unit = entry.Parser.Parse(CurrentProjectContent, fileName, fileContent);
                }
                catch (Exception ex)
                {
                    // The host parses in the background: a parser's failure goes to the exception
                    // handler, and the file keeps its last result.
                    UttExceptionHandler.HandleFrontEndException(ex, "Parser service", fileName);
                    return null;
                }
                CurrentProjectContent.UpdateCompilationUnit(entry.Info?.CompilationUnit, unit, fileName);
                info = entry.Info = unit == null ? null : new ParseInformation(unit);
            }
            ParseInformationUpdated?.Invoke(null, new ParseInformationEventArgs(fileName, info));
            return info;
        }

        /// <summary>The file's parse information; the file is parsed first when it has none.</summary>
        public static ParseInformation GetParseInformation(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return null;
            return GetExistingParseInformation(fileName) ?? ParseFile(fileName);
        }

        public static ParseInformation GetExistingParseInformation(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return null;
            return GetEntry(fileName).Info;
        }

        public static ParseInformation GetExistingParseInformation(IProjectContent content, string fileName)
        {
            return GetExistingParseInformation(fileName);
        }

        /// <summary>Forgets the file's parse information (its parser instance stays).</summary>
        public static void ClearParseInformation(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return;
            FileEntry entry = GetEntry(fileName);
            lock (entry)
            {
                entry.Info = null;
                CurrentProjectContent.UpdateCompilationUnit(null, null, Path.GetFullPath(fileName));
            }
        }
    }

    /// <summary>A file opened in the workbench; IsDirty while it has unsaved edits.</summary>
    public class OpenedFile
    {
        internal OpenedFile(FileName fileName) { FileName = fileName; }
        public FileName FileName { get; }
        public bool IsDirty { get; set; }
        public IViewContent CurrentView { get; set; }
    }

    public static class FileService
    {
        private static readonly Dictionary<FileName, OpenedFile> Opened = new Dictionary<FileName, OpenedFile>();

        public static OpenedFile GetOpenedFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return null;
            lock (Opened) return Opened.TryGetValue(FileName.Create(fileName), out var file) ? file : null;
        }

        public static OpenedFile GetOrCreateOpenedFile(string fileName)
        {
            var name = FileName.Create(fileName);
            lock (Opened)
            {
                if (!Opened.TryGetValue(name, out var file)) Opened.Add(name, file = new OpenedFile(name));
                return file;
            }
        }

        internal static void FileClosed(FileName fileName)
        {
            lock (Opened) Opened.Remove(fileName);
        }
    }

    public static class ExtensionMethods
    {
        public static void AddRange<T>(this ICollection<T> list, IEnumerable<T> elements)
        {
            foreach (T e in elements.ToList()) list.Add(e);
        }
    }
}

namespace ICSharpCode.SharpDevelop.Project
{
    /// <summary>A project of the workbench; parsers are asked whether they can parse one.</summary>
    public interface IProject { }
}

namespace ICSharpCode.SharpDevelop.Services
{
    /// <summary>The add-in imports this namespace; none of its members are called.</summary>
    internal static class ServicesNamespace { }
}

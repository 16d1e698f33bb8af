// Stand-in for the SharpDevelop workbench window (ICSharpCode.SharpDevelop.Gui): open views, the active
// view and its change event, and the calls that run work on the UI thread (here: the calling thread,
// in call order, since the stand-in has no UI thread).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.SharpDevelop.Editor;
using ICSharpCode.SharpDevelop.Editor.AvalonEdit;

namespace ICSharpCode.SharpDevelop.Gui
{
    public interface IViewContent : IDisposable
    {
        OpenedFile PrimaryFile { get; }
        FileName PrimaryFileName { get; }
        event EventHandler Disposed;
    }

    /// <summary>A text editor view of a file: the text is read from disk; an edit makes the file dirty.</summary>
    public class TextEditorViewContent : IViewContent, ITextEditorProvider
    {
        public TextEditorViewContent(string fileName)
        {
            PrimaryFile = FileService.GetOrCreateOpenedFile(fileName);
            var document = new TextDocument(System.IO.File.ReadAllText(PrimaryFileName));
            document.TextChanged += (sender, e) => PrimaryFile.IsDirty = true;
            TextEditor = new AvalonEditTextEditorAdapter(new TextArea(document), PrimaryFileName);
        }

        public OpenedFile PrimaryFile { get; }
        public FileName PrimaryFileName => PrimaryFile.FileName;
        public ITextEditor TextEditor { get; }
        public event EventHandler Disposed;
        public void Dispose() => Disposed?.Invoke(this, EventArgs.Empty);
    }

    public interface IWorkbench
    {
        /// <summary>Setting another view raises ActiveViewContentChanged.</summary>
        IViewContent ActiveViewContent { get; set; }
        ICollection<IViewContent> ViewContentCollection { get; }
        event EventHandler ActiveViewContentChanged;
        void ShowView(IViewContent content);
        void CloseView(IViewContent content);
    }

    public class DefaultWorkbench : IWorkbench
    {
        private readonly List<IViewContent> _views = new List<IViewContent>();
        private IViewContent _active;

        public IViewContent ActiveViewContent
        {
            get => _active;
            set
            {
                if (_active == value) return;
                _active = value;
                // Raised in a task on an inline scheduler: background tasks that handlers start with
                // Task.Factory.StartNew (TaskScheduler.Current) have run when the setter returns.
                Task.Factory.StartNew(() => ActiveViewContentChanged?.Invoke(this, EventArgs.Empty),
                    CancellationToken.None, TaskCreationOptions.None, InlineScheduler.Instance).GetAwaiter().GetResult();
            }
        }

        private sealed class InlineScheduler : TaskScheduler
        {
            public static readonly InlineScheduler Instance = new InlineScheduler();
            protected override void QueueTask(Task task) => TryExecuteTask(task);
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => TryExecuteTask(task);
            protected override IEnumerable<Task> GetScheduledTasks() => Enumerable.Empty<Task>();
        }

        public event EventHandler ActiveViewContentChanged;

        /// <summary>The open views.</summary>
        public ICollection<IViewContent> ViewContentCollection => _views;

        /// <summary>Opens a view: its file becomes an opened file, is parsed, and the view becomes active.</summary>
        public void ShowView(IViewContent content)
        {
            if (!_views.Contains(content)) _views.Add(content);
            content.PrimaryFile.CurrentView = content;
            ParserService.ParseFile(content.PrimaryFileName);
            ActiveViewContent = content;
        }

        public void CloseView(IViewContent content)
        {
            if (!_views.Remove(content)) return;
            if (_active == content) ActiveViewContent = _views.LastOrDefault();
            FileService.FileClosed(content.PrimaryFileName);
            content.Dispose();
        }
    }

    public static class WorkbenchSingleton
    {
        public static IWorkbench Workbench { get; set; } = new DefaultWorkbench();

        public static void SafeThreadCall(Action method) => method();

        public static void SafeThreadAsyncCall(Action method) => method();

        public static R SafeThreadFunction<A, R>(Func<A, R> method, A arg1) => method(arg1);
    }
}

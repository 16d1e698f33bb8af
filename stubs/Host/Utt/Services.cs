// Stand-in for the IDE framework's plain services used by the ALM connection add-in: XML settings files,
// logging, exception formatting and handling, the background progress indicator and the string resources.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace IXVEVO.Utt.Common.Config
{
    public interface IWritableConfiguration
    {
        string GetString(string section, string key, string defaultValue);
        bool GetBool(string section, string key, bool defaultValue);
        string[] GetStringArray(string section, string key, string[] defaultValue);
        void SetString(string section, string key, string value);
        void SetBool(string section, string key, bool value);
        void SetStringArray(string section, string key, string[] value);
    }

    public static class ConfigurationFactory
    {
        /// <summary>A settings file: read when opened (if it exists), written at every change.</summary>
        public static IWritableConfiguration GetWritableXmlConfig(string fileName) => new XmlConfiguration(fileName);

        sealed class XmlConfiguration : IWritableConfiguration
        {
            readonly string fileName;
            readonly XDocument document;

            public XmlConfiguration(string fileName)
            {
                this.fileName = fileName;
                document = File.Exists(fileName) ? XDocument.Load(fileName) : new XDocument(new XElement("configuration"));
            }

            XElement Find(string section, string key) => document.Root.Elements("value")
                .FirstOrDefault(e => (string)e.Attribute("section") == section && (string)e.Attribute("key") == key);

            void Set(string section, string key, object content)
            {
                XElement e = Find(section, key);
                if (e == null)
                    document.Root.Add(e = new XElement("value", new XAttribute("section", section), new XAttribute("key", key)));
                e.ReplaceNodes(content);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
                document.Save(fileName);
            }

            public string GetString(string section, string key, string defaultValue) => Find(section, key)?.Value ?? defaultValue;

            public bool GetBool(string section, string key, bool defaultValue)
            {
                string value = GetString(section, key, null);
                return value == null ? defaultValue : bool.Parse(value);
            }

            public string[] GetStringArray(string section, string key, string[] defaultValue) =>
                Find(section, key)?.Elements("item").Select(i => i.Value).ToArray() ?? defaultValue;

            public void SetString(string section, string key, string value) => Set(section, key, value ?? "");
            public void SetBool(string section, string key, bool value) => Set(section, key, value ? "true" : "false");
            public void SetStringArray(string section, string key, string[] value) =>
                Set(section, key, value.Select(v => new XElement("item", v)).ToArray());
        }
    }
}

namespace IXVEVO.Utt.Log
{
    public interface ILogger
    {
        void Debug(string message);
        void Warn(string message, Exception ex);
        void Error(string message);
        void Error(string message, Exception ex);
    }

    /// <summary>Loggers write to the trace listeners.</summary>
    public static class LogFactory
    {
        public static ILogger LogUtt { get; } = GetLogger("Utt");

        public static ILogger GetLogger(string name) => new TraceLogger(name);

        sealed class TraceLogger : ILogger
        {
            readonly string name;
            public TraceLogger(string name) { this.name = name; }
            void Write(string level, string message, Exception ex) =>
                Trace.WriteLine(level + " " + name + ": " + message + (ex == null ? "" : " (" + ex.Message + ")"));
            public void Debug(string message) => Write("DEBUG", message, null);
            public void Warn(string message, Exception ex) => Write("WARN", message, ex);
            public void Error(string message) => Write("ERROR", message, null);
            public void Error(string message, Exception ex) => Write("ERROR", message, ex);
        }
    }
}

namespace IXVEVO.Utt.Common
{
    public static class ExceptionFormatter
    {
        /// <summary>The user-facing text of an error message.</summary>
        public static string Format(string message) => message;

        /// <summary>A log line for an exception: the message followed by the exception's type and text.</summary>
        public static string FormatException(string message, Exception ex) => message + ex.GetType().Name + ": " + ex.Message;
    }
}

namespace IXVEVO.Utt.Common.Exceptions
{
    public class UttException : Exception
    {
        public UttException(string title, string message, Exception innerException) : base(message, innerException) { }

        public UttException(string message, Exception innerException) : base(message, innerException) { }
    }
}

namespace IXVEVO.Utt.ErrorHandling
{
    /// <summary>The host's handler of front-end errors: the error is kept and reported on the error output.</summary>
    public static class UttExceptionHandler
    {
        public static Exception LastException { get; private set; }

        public static void HandleFrontEndException(Exception ex, string component, object owner)
        {
            LastException = ex;
            Console.Error.WriteLine(component + " error: " + ex.Message);
        }
    }
}

namespace IXVEVO.Utt.ProgressDialog
{
    /// <summary>A progress indication without a window: each status message goes to StatusShown.</summary>
    public class BackgroundProgressIndicator : IDisposable
    {
        public static event Action<string> StatusShown;

        protected bool IsIndicationAlive { get; private set; }

        public void ShowProgressIndicationAsync(string message)
        {
            IsIndicationAlive = true;
            UpdateStatusMessage(message);
            AfterShowProgressIndicationAsync();
        }

        protected void UpdateStatusMessage(string message)
        {
            StatusShown?.Invoke(message);
        }

        public void HideProgressIndication()
        {
            if (!IsIndicationAlive)
                return;
            BeforeHideProgressIndication();
            IsIndicationAlive = false;
        }

        protected virtual void AfterShowProgressIndicationAsync()
        {
        }

        protected virtual void BeforeHideProgressIndication()
        {
        }

        public void Dispose() => HideProgressIndication();
    }
}

namespace IXVEVO.Utt.UttResources
{
    public static class DialogStrings
    {
        public static string Utt_ConnectionDialog_QcPreparingConnection => "Preparing the ALM connection...";
        public static string Utt_ConnectionDialog_QCConnectingToServer => "Connecting to the ALM server...";
        public static string Utt_ConnectionDialog_QCLoggingIn => "Logging in...";
        public static string Utt_ConnectionDialog_QcConnectingToProject => "Connecting to the ALM project...";
    }

    public static class AlmIntegration
    {
        public static string Utt_AlmIntegration_VersionControl_NoVersionControlSupport => "The item does not support version control.";
        public static string Utt_AlmIntegration_VersionControl_AutoGeneratedFirstVersionComment => "created new version";
    }
}

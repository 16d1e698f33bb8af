/*
 * Runs the external preprocessor from the VuGen Bin directory on one input file, writing to the
 * given output file, and blocks until it exits. Run builds the command line from optional defines,
 * then caller include directories, then the input file's own directory and the shared include
 * directory, then the two paths; EscapeArgument prepares every quoted value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

using IXVEVO.LR.Vugen.Common;
using IXVEVO.Utt.Common;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser {
	internal static class CPreprocessor {

		private const string PreprocessorName = "cpp.exe";

		public static void Run(string inputFilePath, string outputFilePath, string workingDirectory, IList<string> includeDirectories, bool cciDirective = false, bool winNtDirective = false, bool idaXlDirective = false) {

			MethodGuard.ArgumentNotNullOrEmptyString(inputFilePath, "inputFilePath");
			MethodGuard.ArgumentNotNullOrEmptyString(outputFilePath, "outputFilePath");
			MethodGuard.ArgumentNotNullOrEmptyString(workingDirectory, "workingDirectory");

			ProcessStartInfo processStartInfo = new ProcessStartInfo();

			processStartInfo.CreateNoWindow = true;
			processStartInfo.UseShellExecute = false;

			processStartInfo.FileName = Path.Combine(VuGenDirectories.Bin, PreprocessorName);
			processStartInfo.WorkingDirectory = workingDirectory;

			StringBuilder sb = new StringBuilder();

			// The -+ switch is passed only together with the CCI define.
			if (cciDirective) {
				sb.Append("-+ -DCCI");
			}

			if (idaXlDirective) {
				sb.Append(" -D_IDA_XL");
			}

			if (winNtDirective) {
				sb.Append(" -DWINNT");
			}

			// Caller directories come before the two defaults, so the preprocessor searches them
			// first.
			if (includeDirectories != null) {
				foreach (string include in includeDirectories) {
					sb.AppendFormat(" -I\"{0}\"", EscapeArgument(include));
				}
			}

			// default include directories
			sb.AppendFormat(" -I\"{0}\" -I\"{1}\"", EscapeArgument(Path.GetDirectoryName(inputFilePath)), EscapeArgument(VuGenDirectories.Include));

			sb.AppendFormat(" \"{0}\" \"{1}\"", EscapeArgument(inputFilePath), EscapeArgument(outputFilePath));

			processStartInfo.Arguments = sb.ToString();

			// A failure to start or wait is logged with the input path and rethrown unchanged; the
			// exit code is not checked.
			try {
				using (Process process = Process.Start(processStartInfo)) {
					//Parser will not try to read new output file till preprocessor completion.
					process.WaitForExit();
				}
			} catch {
				Log.VuGen.Error($"Cannot run preprocessor on {inputFilePath}.");
				throw;
			}

		}

		/// <summary>
		/// Makes a value fit inside double quotes: each quote gets a backslash, and trailing
		/// backslashes are doubled so the last cannot escape the closing quote, e.g. C:\inc\
		/// becomes C:\inc\\.
		/// </summary>
		private static string EscapeArgument(string value) {
			// Null or empty comes back as is, which the format call turns into an empty quoted
			// argument.
			if (string.IsNullOrEmpty(value)) {
				return value;
			}

			string escaped = value.Replace("\"", "\\\"");
			int trailingBackslashes = escaped.Length - escaped.TrimEnd('\\').Length;

			return escaped + new string('\\', trailingBackslashes);
		}
	}
}

/*
 * Holds two fixed string tables, the ANSI C keywords and the LR API constants, and turns each into
 * a dictionary of KeywordEntry objects the first time it is read. Each private dictionary property
 * checks its static field and, when it is null, calls PopulateKeywordsList, which builds the
 * dictionary under one shared lock. The public enumerations expose the dictionary values. The Find
 * methods look a name up by exact, case-sensitive match and return null for a miss or a blank
 * name. IsKeyword and FindKeyword consult only the ANSI C table, and FindLrApiConstant consults
 * only the constants table.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Dom.NRefactoryResolver;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding
{
    /// <summary>
    /// Provides the ANSI C keywords and the API constants, as well as methods to find them.
    /// </summary>
    internal static class VuGenCKeywordsProvider
    {
        #region Fields

        /// <summary>
        /// The 32 reserved words of ANSI C, each added to the dictionary in array order. Every
        /// string must be distinct, because Dictionary.Add throws on a repeated key.
        /// </summary>
        private static readonly String[] _ansiCKeywordsList = new String[]
        {
            "auto",
            "break",
            "case",
            "char",
            "const",
            "continue",
            "default",
            "do",
            "double",
            "else",
            "enum",
            "extern",
            "float",
            "for",
            "goto",
            "if",
            "int",
            "long",
            "register",
            "return",
            "short",
            "signed",
            "sizeof",
            "static",
            "struct",
            "switch",
            "typedef",
            "union",
            "unsigned",
            "void",
            "volatile",
            "while",
        };

        /// <summary>
        /// Built lazily from _ansiCKeywordsList, and null means not built yet. Only
        /// PopulateKeywordsList writes it, through a ref, and nothing in this class resets it once
        /// it is set.
        /// </summary>
        private static Dictionary<String, KeywordEntry> _ansiCKeywords = null;

        /// <summary>
        /// Names recognised as LR API constants. Entries are mixed case, such as LrsLastArg and
        /// EndMarker, and lookups keep that case exactly, so lrslastarg does not match.
        /// </summary>
        private static readonly String[] _lrApiConstants = new String[]
        {
            "LR_STOP",
            "LR_AUTO",
            "LR_FAIL",
            "LR_PASS",
            "DP_FLAGS_NO_LOG",
            "DP_FLAGS_STANDARD_LOG",
            "DP_FLAGS_EXTENDED_LOG",
            "merc_timer_handle_t",
            "ONE_DAY",
            "ONE_HOUR",
            "ONE_MIN",
            "DATE_NOW",
            "TIME_NOW",
            "APPLICATION",
            "NETWORK_PROTOCOL",
            "ICAFILE",
            "CLIENT_NAME",
            "CREATE",
            "ACTIVATE",
            "LEFT_BUTTON",
            "RIGHT_BUTTON",
            "MIDDLE_BUTTON",
            "MODIF_SHIFT",
            "MODIF_CONTROL",
            "MODIF_ALT",
            "MODIF_RALT",
            "CTRX_LAST",
            "ENABLED",
            "VISIBLE",
            "FOCUSED",
            "CHECKED",
            "LINES",
            "TEXT",
            "ITEM",
            "CONNECT",
            "ENDFORM",
            "ENDHIDDENS",
            "ENDITEM",
            "ENDPROPS",
            "ENDQUERY",
            "EXTRARES",
            "INPROPS",
            "ITEMDATA",
            "LAST",
            "OUTPROPS",
            "STARTHIDDENS",
            "RECEIVE",
            "RESOLVE",
            "REQUEST",
            "RESPONSE",
            "STARTQUERY",
            "HTTP_INFO_RETURN_CODE",
            "HTTP_INFO_DOWNLOAD_SIZE",
            "HTTP_INFO_TOTAL_REQUEST_STAT",
            "HTTP_INFO_TOTAL_RESPONSE_STAT",
            "HTTP_INFO_DOWNLOAD_TIME",
            "LRW_NET_SOCKET_OPT_LOAD_VERIFY_FILE",
            "LRW_NET_SOCKET_OPT_DEFAULT_VERIFY_PATH",
            "LRW_NET_SOCKET_OPT_SSL_VERSION",
            "LRW_NET_SOCKET_OPT_SSL_CIPHER_LIST",
            "LRW_NET_SOCKET_OPT_SO_REUSE_ADDRESS",
            "LRW_NET_SOCKET_OPT_USER_IP_ADDRESS",
            "LRW_NET_SOCKET_OPT_IP_ADDRESS_BY_INDEX",
            "LRW_NET_SOCKET_OPT_HELP",
            "LRW_NET_SOCKET_OPT_PRINT_USER_IP_ADDRESS_LIST",
            "VARIANT",
            "BEGIN_OPTIONAL",
            "END_OPTIONAL",
            "LRW_OPT_DISPLAY_IMAGE_BODY",
            "LRW_OPT_HTML_CHAR_REF_BACKWARD_COMPATIBILITY",
            "LRW_OPT_VALUE_YES",
            "LRW_OPT_VALUE_NO",
            "HEADER",
            "STEP",
            "RAW_BODY_START",
            "RAW_BODY_END",
            "DESCRIPTION",
            "ACTION",
            "MODIF_COMMAND",
            "MODIF_SUPER",
            "MODIF_HYPER",
            "JAVA_SAVE_PROP",
            "JAVA_SEPARATOR",
            "SCALE_INFO",
            "REQUIRED_LIST",
            "INITIAL_RESOLUTION",
            "FONT_FACE",
            "FONT_SIZE",
            "INITIAL_DISP_SIZE",
            "NCA_CFG_TERMINATE_COOKIE",
            "NCA_TIMER_NEAREST",
            "NCA_TIMER_LAST",
            "VERTICAL",
            "HORIZONTAL",
            "ENTER",
            "HELP",
            "F1",
            "F2",
            "BACK",
            "F4",
            "F5",
            "F6",
            "F7",
            "F8",
            "F9",
            "F10",
            "F11",
            "CANCEL",
            "SHIFT_F1",
            "SHIFT_F2",
            "SHIFT_F3",
            "SHIFT_F4",
            "SHIFT_F5",
            "SHIFT_F6",
            "SHIFT_F7",
            "SHIFT_F8",
            "SHIFT_F9",
            "SHIFT_F10",
            "SHIFT_F11",
            "SHIFT_F12",
            "CTRL_F1",
            "CTRL_F2",
            "CTRL_F3",
            "CTRL_F4",
            "CTRL_F5",
            "CTRL_F6",
            "CTRL_F7",
            "CTRL_F8",
            "CTRL_F9",
            "CTRL_F10",
            "CTRL_F11",
            "CTRL_F12",
            "CTRL_SHIFT_F1",
            "CTRL_SHIFT_F2",
            "CTRL_SHIFT_F3",
            "CTRL_SHIFT_F4",
            "CTRL_SHIFT_F5",
            "CTRL_SHIFT_F6",
            "CTRL_SHIFT_F7",
            "CTRL_SHIFT_F8",
            "CTRL_SHIFT_F9",
            "CTRL_SHIFT_F10",
            "CTRL_SHIFT_F11",
            "CTRL_SHIFT_F12",
            "CTRL_F",
            "CTRL_G",
            "CTRL_P",
            "PAGE_UP",
            "PAGE_DOWN",
            "CTRL_PAGE_UP",
            "CTRL_PAGE_DOWN",
            "ESC",
            "LrsLastArg",
            "BinaryStringTerminator",
            "DISABLE_RECV",
            "DISABLE_SEND",
            "DISABLE_SEND_RECV",
            "EndMarker",
            "EndMarker_None",
            "LRS_LAST_RECEIVED",
            "LRS_NO_DELAY",
            "LOCAL_ADDRESS",
            "LOCAL_HOSTNAME",
            "LOCAL_PORT",
            "Mismatch",
            "MISMATCH_SIZE",
            "MISMATCH_CONTENT",
            "REMOTE_ADDRESS",
            "REMOTE_HOSTNAME",
            "REMOTE_PORT",
            "RecordingSize",
            "StringTerminator",
            "BEGIN_ARGUMENTS",
            "END_ARGUMENTS",
            "BEGIN_RESULT",
            "END_RESULT",
            "CONTINUE_ON_ERROR",
            "BEGIN_CHECKPOINTS",
            "END_CHECKPOINTS",
            "CHECKPOINT",
            "BEGIN_EVENTS",
            "END_EVENTS",
            "IMAGEDATA",
            "ENDIMAGE",
            "INVOCATION",
            "BEGIN_NAMESPACES",
            "NAMESPACE",
            "END_NAMESPACES",
            "LR_EXIT_VUSER",
            "LR_EXIT_ACTION_AND_CONTINUE",
            "LR_EXIT_ITERATION_AND_CONTINUE",
            "LR_EXIT_VUSER_AFTER_ITERATION",
            "LR_EXIT_VUSER_AFTER_ACTION",
            "LR_SWITCH_ON",
            "LR_SWITCH_OFF",
            "LR_SWITCH_DEFAULT",
            "LR_MSG_CLASS_DISABLE_LOG",
            "LR_MSG_CLASS_STANDARD_LOG",
            "LR_MSG_CLASS_EXTENDED_LOG",
            "LR_MSG_CLASS_RETURNED_DATA",
            "LR_MSG_CLASS_PARAMETERS",
            "LR_MSG_CLASS_ADVANCED_TRACE",
            "LRW_OPT_STOP_VUSER_ON_ERROR",
            "CAPTURE",
            "LR_EXIT_MAIN_ITERATION_AND_CONTINUE",
            "LR_ABORT",
            "CAPTURE_LINE",
            "SECURITY_TOKEN",
            "MESSAGE_SIGNATURE",
            "ENCRYPTED_DATA",
            "ATTACHMENT_ADD",
            "ATTACHMENT_SAVE_BY_INDEX",
            "ATTACHMENT_SAVE_ALL",
            "ATTACHMENTS_FORMAT_DIME",
            "ATTACHMENTS_FORMAT_MIME",
            "MESSAGE",
            "VERIFICATION",
            "CHANNEL",
            "RDP_LAST",
            "LR_MSG_CLASS_BRIEF_LOG",
            "LR_MSG_CLASS_RESULT_DATA",
            "LR_MSG_CLASS_FULL_TRACE",
            "LR_MSG_CLASS_AUTO_LOG",
            "LR_MSG_OFF",
            "LR_MSG_ON",
            "LR_MSG_DEFAULT",
            "LR_MSG_CLASS_SENT_DATA",
            "LR_MSG_CLASS_JIT_LOG_ON_ERROR",
            "REQUEST_RESPONSE",
            "LR_NOT_FOUND",
            "SEARCH_FILTERS",
            "WS_ADDRESSING",
            "TIME_STAMP",
        };

        /// <summary>
        /// Lazy counterpart of _lrApiConstants, filled on the first read of
        /// LrApiConstantsDictionary in the same way as _ansiCKeywords.
        /// </summary>
        private static Dictionary<String, KeywordEntry> _lrApiConstantKeywords = null;
        /// <summary>
        /// A single lock object guards the building of both dictionaries, so the ANSI table and the
        /// constants table are never built at the same time, even though they write different
        /// fields.
        /// </summary>
        private static readonly Object _syncRoot = new Object();

        #endregion

        /// <summary>
        /// Gets the lr api constants dictionary.
        /// </summary>
        /// <value>
        /// The lr api constants dictionary.
        /// </value>
        private static Dictionary<String, KeywordEntry> LrApiConstantsDictionary
        {
            get
            {
                // The unlocked null check keeps every read after the first free of locking. Two
                // threads can both see null here, which is why PopulateKeywordsList checks again
                // inside the lock.
                if (_lrApiConstantKeywords == null)
                {
                    // Passing the field by ref lets the method read and assign this exact static
                    // field, so its second check inside the lock reads the field itself rather
                    // than a copy taken before waiting.
                    PopulateKeywordsList(ref _lrApiConstantKeywords, _lrApiConstants);
                }

                // The field is read again after the call, so a caller that lost the race returns
                // the dictionary the other thread assigned. If building threw, the exception
                // leaves this getter and the next read tries again.
                return _lrApiConstantKeywords;
            }
        }

        /// <summary>
        /// Gets the lr api constants.
        /// </summary>
        /// <value>
        /// The lr api constants.
        /// </value>
        public static IEnumerable<KeywordEntry> LrApiConstants
        {
            get
            {
                // Values is a view over the dictionary. Since nothing here changes the dictionary
                // after it is assigned, it yields one entry per distinct string in
                // _lrApiConstants.
                return LrApiConstantsDictionary.Values;
            }
        }

        /// <summary>
        /// Gets the ansi c keywords dictionary.
        /// </summary>
        /// <value>
        /// The ansi c keywords dictionary.
        /// </value>
        private static Dictionary<String, KeywordEntry> AnsiCKeywordsDictionary
        {
            get
            {
                if (_ansiCKeywords == null)
                {
                    // Same lazy pattern as LrApiConstantsDictionary: the first read builds the
                    // 32-entry table from _ansiCKeywordsList, and later reads return the stored
                    // dictionary.
                    PopulateKeywordsList(ref _ansiCKeywords, _ansiCKeywordsList);
                }

                return _ansiCKeywords;
            }
        }

        /// <summary>
        /// Gets the ansi c keywords.
        /// </summary>
        /// <value>
        /// The ansi c keywords.
        /// </value>
        public static IEnumerable<KeywordEntry> AnsiCKeywords
        {
            get
            {
                // Yields KeywordEntry objects, not strings, and each one was created from the
                // keyword text it is keyed by.
                return AnsiCKeywordsDictionary.Values;
            }
        }

        /// <summary>
        /// Populates the keywords list.
        /// </summary>
        /// <param name="keywordsDictionary">The keywords dictionary.</param>
        /// <param name="keywordStrings">The keyword strings.</param>
        private static void PopulateKeywordsList(ref Dictionary<String, KeywordEntry> keywordsDictionary, String[] keywordStrings)
        {
            // The lock is taken on every call, but the getters call this only while their field is
            // null. In the usual case it therefore runs once per table.
            lock (_syncRoot)
            {
                // Another thread may have already performed the instantiation
                // prior to calling this method. To make sure the instantiation was not
                // already performed, check the field is not null.
                if (keywordsDictionary != null)
                {
                    // Reached by a thread that waited on the lock while another thread built this
                    // same table. Returning here keeps the existing dictionary instead of
                    // replacing it.
                    return;
                }

                // The field is assigned only once the dictionary is filled, so a reader that skips
                // the lock never sees a dictionary that is only partly filled.
                var filledDictionary = new Dictionary<String, KeywordEntry>(keywordStrings.Length);
                // Capacity is preset to the array length, so the 32 ANSI keywords fill the
                // dictionary without it having to grow.
                foreach (String keyword in keywordStrings)
                {
                    // Add, unlike the indexer, throws ArgumentException on a repeated key. The
                    // exception leaves the lock and the field stays null.
                    filledDictionary.Add(keyword, new KeywordEntry(keyword));
                }
                keywordsDictionary = filledDictionary;
            }
        }

        /// <summary>
        /// Finds the keyword.
        /// </summary>
        /// <param name="keywordName">Name of the keyword.</param>
        /// <returns></returns>
        public static KeywordEntry FindKeyword(string keywordName)
        {
            // Looks only in the ANSI C table: FindKeyword("while") returns its entry, while
            // FindKeyword("While") and FindKeyword("LR_PASS") both return null.
            return FindKeywordEntry(AnsiCKeywordsDictionary, keywordName);
        }

        /// <summary>
        /// Determines whether [is keyword] [the specified keyword name].
        /// </summary>
        /// <param name="keywordName">Name of the keyword.</param>
        /// <returns></returns>
        public static bool IsKeyword(string keywordName)
        {
            // True only for ANSI C keywords, so an LR API constant such as LR_PASS gives false.
            // FindLrApiConstant is the lookup for those.
            return (FindKeyword(keywordName) != null);
        }

        /// <summary>
        /// Finds the lr API constant.
        /// </summary>
        /// <param name="keywordName">Name of the constant.</param>
        /// <returns></returns>
        public static KeywordEntry FindLrApiConstant(string keywordName)
        {
            // Exact-case lookup in the constants table: "LR_PASS" finds an entry, while "lr_pass"
            // returns null.
            return FindKeywordEntry(LrApiConstantsDictionary, keywordName);
        }

        /// <summary>
        /// Finds the keyword entry.
        /// </summary>
        /// <param name="keywordsDictionary">The keywords dictionary.</param>
        /// <param name="keywordName">Name of the keyword.</param>
        /// <returns></returns>
        private static KeywordEntry FindKeywordEntry(Dictionary<String, KeywordEntry> keywordsDictionary, string keywordName)
        {
            // Guards TryGetValue, which throws ArgumentNullException on a null key. Empty and
            // whitespace-only names also return null without a lookup. Names are not trimmed, so "
            // while" misses.
            if (String.IsNullOrWhiteSpace(keywordName))
            {
                return null;
            }

            KeywordEntry keywordEntry;
            // Uses the dictionary's default comparer, which for string keys is ordinal and
            // case-sensitive.
            if (keywordsDictionary.TryGetValue(keywordName, out keywordEntry))
            {
                return keywordEntry;
            }

            // A miss yields null rather than an exception, and IsKeyword relies on this to turn
            // the result into a bool.
            return null;
        }
    }
}

/*
 * Tells whether a word belongs to a fixed set of reserved Structured Text words: elementary type
 * names, further VAR_ section keywords, and configuration, structure and step keywords. The check
 * ignores case by upper-casing the candidate, since every entry is stored in upper case.
 */
using System.Collections.Generic;

namespace Jalmenex.STLanguageFrontend.SyntaxTree
{
    internal static class ReservedKeyWords
    {
        /// <summary>
        /// 'real', 'Real' and 'REAL' all return true. ToUpper uses the current culture, and a null
        /// value throws.
        /// </summary>
        public static bool IsReserved(string value)
        {
            return _keywords.Contains(value.ToUpper());
        }

        /// <summary>
        /// Every entry must stay in upper case, or IsReserved can never match it. Some words here,
        /// such as TO, are also turned into keyword tokens by the lexer.
        /// </summary>
        private static HashSet<string> _keywords = new HashSet<string>
        {
            "UDINT",
            "REAL",
            "BOOL",
            "WSTRING",
            "LWORD",
            "DWORD",
            "WORD",
            "STRING",
            "DT",
            "DATE_AND_TIME",
            "TOD",
            "TIME_OF_DAY",
            "DATE",
            "TIME",
            "LREAL",
            "ULINT",
            "UINT",
            "USINT",
            "DINT",
            "LINT",
            "SINT",
            "VAR_OUTPUT",
            "NON_RETAIN",
            "RETAIN",
            "VAR_CONFIG",
            "VAR_TEMP",
            "VAR_ACCESS",
            "VAR_GLOBAL",
            "VAR_EXTERNAL",
            "VAR_IN_OUT",
            "FUNCTION_BLOCK",
            "END_FUNCTION_BLOCK",
            "WITH",
            "AT",
            "ON",
            "TASK",
            "RESOURCE",
            "END_RESOURCE",
            "CONFIGURATION",
            "END_CONFIGURATION",
            "ACTION",
            "END_ACTION",
            "TYPE",
            "END_TYPE",
            "TRANSITION",
            "FROM",
            "TO",
            "END_TRANSITION",
            "STRUCT",
            "END_STRUCT",
            "STEP",
            "INITIAL_STEP",
            "END_STEP",
            "READ_WRITE",
            "READ_ONLY",
            "ENO",
            "EN",
            "F_EDGE",
            "R_EDGE",
        };
    }
}

/*
 * Reads a text file and collects input and output mappings from it. It takes the text between the
 * first [NODE_KAT] and [/NODE_KAT] markers, then each [NODE]...[/NODE] block in turn. From each
 * block it takes the first PROPERTY= and VALUE= fields, each ending at a semicolon. The VALUE text
 * becomes the key and the PROPERTY text the value, in the outputs map when PROPERTY contains
 * "_OUT" and in the inputs map when it contains "_IN". FindBetween does all the searching and
 * reports where each match ended, so the loop can go on after it.
 */
using Jalmenex.STLang.Logging;
using System.Collections.Generic;
using System.IO;

namespace Jalmenex.STLang.FullDeviceIntegration
{
    internal static class ExpParser
    {
        public static (Dictionary<string, string> inputs,
            Dictionary<string, string> outputs) ParseExpFile(string filePath, ILogger logger)
        {
            string content = System.IO.File.ReadAllText(filePath);
            string nodeCatalog = "";
            string node = "";
            string prop = "";
            string val = "";

            Dictionary<string, string> inputs = new Dictionary<string, string>();
            Dictionary<string, string> outputs = new Dictionary<string, string>();

            int end;
            if (FindBetween(content, @"[NODE_KAT]", @"[/NODE_KAT]", 0, out end, out nodeCatalog))
            {
                // Each search starts just past the previous node's closing marker; the loop ends
                // when no further complete node remains.
                for (int i = 0; FindBetween(nodeCatalog, @"[NODE]", @"[/NODE]", i, out end, out node); i = end)
                {
                    int fieldEnd;
                    // A node missing either field ends the whole scan, so later nodes are not
                    // read.
                    if ((FindBetween(node, @"PROPERTY=", ";", 0, out fieldEnd, out prop) == false) ||
                        (FindBetween(node, @"VALUE=", ";", 0, out fieldEnd, out val) == false))
                        break;
                    logger.WriteLine(val + " : " + prop);
                    // The two tests are independent, so a property containing both substrings
                    // lands in both maps. Dictionary.Add throws ArgumentException when the same
                    // VALUE text appears twice in one map.
                    if (prop.IndexOf("_OUT") >= 0)
                    {
                        outputs.Add(val, prop);
                    }
                    if (prop.IndexOf("_IN") >= 0)
                    {
                        inputs.Add(val, prop);
                    }
                }
            }

            return (inputs, outputs);
        }

        /// <summary>
        /// Returns the text strictly between start_str and the first stop_str after it, with
        /// end_pos just past stop_str. On failure value is "" and end_pos stays at find_from.
        /// </summary>
        private static bool FindBetween(string inp, string start_str, string stop_str,
                int find_from, out int end_pos, out string value)
        {
            end_pos = find_from; value = "";
            int start_pos = inp.IndexOf(start_str, find_from);
            if (start_pos < 0) return false;
            start_pos += start_str.Length;
            int stop_pos = inp.IndexOf(stop_str, start_pos);
            if (stop_pos < 0) return false;
            value = inp.Substring(start_pos, stop_pos - start_pos);
            end_pos = stop_pos + stop_str.Length;
            return true;
        }
    }
}

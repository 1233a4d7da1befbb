using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Jalmenex.STEditor
{
    /// <summary>
    /// Produces the new-function template with a function number that is not already in use.
    /// </summary>
    static class TemplateFunctionProvider
    {
        private static readonly string _defaultFunctionTemplate;

        static TemplateFunctionProvider()
        {
            _defaultFunctionTemplate = Properties.Resources.TemplateFunction;
        }

        public static string UpdateTemplateWithUniqueFunctionNumber(IEnumerable<string> currentFunctions)
        {
            // find all currentDefaultFunc 'name numbers', ie 'functionNAME NUMBER'
            // current could be based on 'function(number)' format, but this is to be pragmatic it would be easier to change.
            const string functionNumberRegex = @"(?i)function(\d+)";

            // can ignore capture groups since only 1 group is in use
            var matches = currentFunctions
                .Select(f => Regex.Match(f, functionNumberRegex))
                .Where(m => m.Success);
            
            // Non-positive numbers are dropped, and the rest are made distinct and sorted, so the
            // gap search can compare index i with i + 1.
            var functionNumbers = matches // get 'name numbers'
                .Select(m => m.Groups[1])
                .Select(g => int.Parse(g.Value))
                .Where(n => n > 0) // numbering starts at 1
                .Distinct()
                .OrderBy(n => n)
                .ToArray();

            // simple brute force selection approach, there might be a better approach when the 'index gap is 2 or greater'.
            int SelectLowestIndex(int[] currentDefaultFuncNamesNumbers)
            {
                // The search returns the first gap. [1,2,4] gives 3, [2,3] gives 1, and [1,2,3]
                // gives 4.
                for (int i = 0; i < currentDefaultFuncNamesNumbers.Length; ++i)
                {
                    if (i + 1 != currentDefaultFuncNamesNumbers[i])
                    {
                        if (i == 0)
                        {
                            return 1;
                        }
                            return currentDefaultFuncNamesNumbers[i - 1] + 1;
                    }
                }
                return currentDefaultFuncNamesNumbers[currentDefaultFuncNamesNumbers.Length - 1] + 1;
            }

            // When no name carries a number, the template is returned unchanged with its own
            // "function1".
            if (!functionNumbers.Any())
            {
                return _defaultFunctionTemplate;
            }
            // get next available function number
            var newFuncNumber = SelectLowestIndex(functionNumbers);
            // replace current
            return _defaultFunctionTemplate.Replace("function1", $"function{newFuncNumber}");
        }
    }
}

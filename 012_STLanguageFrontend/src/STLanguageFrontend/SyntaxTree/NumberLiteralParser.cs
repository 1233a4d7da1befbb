using Jalmenex.STLanguageFrontend.Properties;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using System;
using System.Globalization;

namespace Jalmenex.STLanguageFrontend.SyntaxTree
{
    /// <summary>
    /// A class for parsing number tokens
    /// </summary>
    public static class NumberLiteralParser
    {
        /// <summary>
        /// Parses a content of a token of a number type to an instance of an expression that can contain a number
        /// </summary>
        /// <param name="token">A number token</param>
        /// <returns>An instance of IExpression that can contain a number</returns>
        public static IExpression Parse(Token token)
        {
            if (token.Type != TokenType.NumberLiteral)
            {
                throw new ArgumentException(token.Type.ToString());
            }

            // Underscores are digit separators, so "1_000" becomes "1000" and "2_5.0" becomes
            // "25.0" before parsing.
            var val = token.Value.Replace("_", ""); // replacing STL int digit seperator

            // A '#' keeps the text out of the float branch even when it also holds '.', 'e' or
            // 'E', so such literals are always rejected as explicitly typed below.
            if (!val.Contains("#") && (val.Contains(".") || val.Contains("e") || val.Contains("E")))
            {
                var floatVal = ParseString(ParseFloat, val, float.MaxValue, float.MinValue, token);

                return new FloatExpression(token.Offset, token.Length, token.Line, token.Column, floatVal);
            }
            else
            {
                if (val.Contains("#")) // explicit typed literal
                {
                    throw new ParsingException(token, Resources.ParsingError_ExplicitTypedLiteralIsNotSupported);
                }

                // uint is the most restrictive integer definition for STL
                var intVal = ParseString(ParseUInt, val, uint.MaxValue, uint.MinValue, token);
                return new IntegerExpression(token.Offset, token.Length, token.Line, token.Column, intVal);
            }
        }

        private static float ParseFloat(string value)
        {
            // since sting does not specify the culture (e.g. 1,2 instead of 1.2)
            // we use invariant culture
            return float.Parse(value, CultureInfo.InvariantCulture);
        }

        private static uint ParseUInt(string value)
        {
            return uint.Parse(value);
        }

        private static T ParseString<T>(Func<string, T> func, string val, T maxValue, T minValue, Token token)
        {
            try
            {
                return func(val);
            }
            catch (Exception)
            {
                // Every failure is reported as out of range with the target type's bounds, whether
                // it is a bad format or an overflow such as "4294967296" above uint.MaxValue.
                var message = string.Format(Resources.CantParseValueInRange, val, minValue, maxValue);
                throw new ParsingException(token, message);
            }
        }
    }
}

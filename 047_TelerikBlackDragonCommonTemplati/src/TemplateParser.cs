/*
 * Expands text templates in two passes: first each argument's $Name$ marker is replaced by its
 * value, then each $if$ (left op right) ... $else$ ... $endif$ block is reduced to one of its
 * branches. Because substitution runs first, conditions compare already-substituted text, so $if$
 * ($lang$ == cs) with lang set to cs becomes (cs == cs). The byte overload wraps the string
 * overload, decoding and re-encoding the text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Common.Templating
{
    public static class TemplateParser
    {
        /// <summary>
        /// The body is matched lazily, so it ends at the first $endif$ after the condition; spaces
        /// before a marker and the line break after it are consumed, so lines that hold only a
        /// marker leave no blank line. ExplicitCapture keeps only the named groups.
        /// </summary>
        private static readonly Regex ifBlock = new Regex(
            @"(^[\s-[\n\r]]*)?\$if\$\s*\(\s*(?<left>[^=!<>]*?)\s*(?<operand>!=|==|<=|>=|<|>)\s*(?<right>[^)]*?)\s*\)([\s-[\n\r]]*\r?\n)?(?<content>.*?)(^[\s-[\n\r]]*)?\$endif\$([\s-[\n\r]]*\r?\n)?",
            RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Singleline | RegexOptions.CultureInvariant);

        public static byte[] Parse(byte[] templateBytes, IEnumerable<TemplateArgument> arguments)
        {
            using (MemoryStream templateStream = new MemoryStream(templateBytes))
            using (StreamReader streamReader = new StreamReader(templateStream))
            {
                string template = streamReader.ReadToEnd();

                template = Parse(template, arguments);

                // CurrentEncoding is read after ReadToEnd, once the reader has checked the bytes
                // for a byte order mark.
                return streamReader.CurrentEncoding.GetBytes(template);
            }
        }

        public static string Parse(string template, IEnumerable<TemplateArgument> arguments)
        {
            string replacedTemplate = ReplaceArguments(template, arguments);
            return EvaluateTemplate(replacedTemplate);
        }

        private static string ReplaceArguments(string template, IEnumerable<TemplateArgument> arguments)
        {
            foreach (var argument in arguments)
            {
                string key = $"${argument.Name}$";
                // Replace is ordinal and runs in argument order, so a value that contains another
                // argument's marker is expanded if that argument comes later.
                template = template.Replace(key, argument.Value);
            }

            return template;
        }

        private static string EvaluateTemplate(string template)
        {
            return ifBlock.Replace(template, match =>
            {
                bool isMatch = false;
                string left = match.Groups["left"].Value;
                string right = match.Groups["right"].Value;
                string operand = match.Groups["operand"].Value;

                int compareValue = string.Compare(left, right, StringComparison.Ordinal);

                switch (operand)
                {
                    case "==":
                        isMatch = compareValue == 0;
                        break;
                    case "!=":
                        isMatch = compareValue != 0;
                        break;
                    // Relational operators are matched but not evaluated, so such blocks stay in
                    // the output unchanged.
                    default:
                        return match.Value;
                }

                return ExtractContentFromIfBody(match.Groups["content"].Value, isMatch);
            });
        }

        private static string ExtractContentFromIfBody(string content, bool isComparisonSatisfied)
        {
            const string ELSE = "$else$";
            // For "A$else$B" the index is 1, the if body is "A" and the else body starts at 1+6,
            // giving "B"; without $else$, a false condition yields an empty string.
            int indexOfElse = content.IndexOf(ELSE);
            string ifBody, elseBody;
            if (indexOfElse >= 0)
            {
                ifBody = content.Substring(0, indexOfElse);
                elseBody = content.Substring(ifBody.Length + ELSE.Length);
            }
            else
            {
                ifBody = content;
                elseBody = string.Empty;
            }

            if (isComparisonSatisfied)
            {
                return ifBody;
            }

            return elseBody;
        }
    }
}

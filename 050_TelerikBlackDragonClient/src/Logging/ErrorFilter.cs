/*
 * Decides whether an exception concerns this application by scanning its stack trace, line by
 * line, for any of a fixed set of namespace fragments. If nothing matches, it repeats the check
 * down the inner-exception chain. It is exported as one shared IErrorFilter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Telerik.BlackDragon.Client.ErrorHanding;

namespace Telerik.BlackDragon.Client.Logging
{
    [Export(typeof(IErrorFilter))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ErrorFilter : IErrorFilter
    {
        private static readonly List<string> includedStackTraceContents = new List<string>()
            {
                "Telerik.BlackDragon",
                "Welmelin.",
                "iMobileDeviceSharp.",
            };

        public bool ShouldHandleException(Exception exception)
        {
            if (exception.StackTrace != null)
            {
                using (var stringReader = new StringReader(exception.StackTrace))
                {
                    for (var line = stringReader.ReadLine(); line != null; line = stringReader.ReadLine())
                    {
                        // The match is a case-sensitive substring test, so a frame containing
                        // "Welmelin." anywhere counts.
                        if (includedStackTraceContents.Any(content => line.Contains(content)))
                        {
                            return true;
                        }
                    }
                }
            }

            // Reached when there is no stack trace or no frame matched. A thrown-less exception
            // has a null StackTrace. The result is false only once the chain ends without a match.
            if (exception.InnerException != null)
            {
                return this.ShouldHandleException(exception.InnerException);
            }

            return false;
        }
    }
}

/*
 * Converts newer JavaScript syntax into older syntax by running Babel standalone inside an
 * embedded JavaScript engine. Each TranspileJs call reads babel-standalone.js from the
 * bootstrapper's DevToolsResources folder path into a new context. It then passes the source in as
 * a script variable, runs a Babel.transform call with a fixed plugin list and returns the code
 * field of the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.DebugOnDevice;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.Javascript;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    [Export(typeof(ITranspilerService))]
    public class TranspilerService : ITranspilerService
    {
        private const string BabelStandalone = "babel-standalone.js";
        /// <summary>
        /// This name serves twice: as the global that holds the input source, and as the key of the
        /// output code on the transform result.
        /// </summary>
        private const string ContentParameterName = "code";
        /// <summary>
        /// Must match the variable declared in the transform script below.
        /// </summary>
        private const string TransformedContentParameterName = "transformed";

        /// <summary>
        /// The options make the output compact, strip comments and skip any .babelrc. The plugins
        /// cover ES2015 features plus regenerator, async-to-generator, object rest/spread,
        /// exponentiation and trailing commas.
        /// </summary>
        private const string TranspileJsSyntax = @"
				var transformed = Babel.transform(code, 
				{ 
					highlightCode: false, 
					babelrc: false, 
					ast: false, 
					compact: true, 
					comments: false,
					plugins: [
						'check-es2015-constants',
						'transform-es2015-arrow-functions',
						'transform-es2015-block-scoped-functions',
						'transform-es2015-block-scoping',
						'transform-es2015-classes',
						'transform-es2015-computed-properties',
						'transform-es2015-destructuring',
						'transform-es2015-for-of',
						'transform-es2015-function-name',
						'transform-es2015-literals',
						'transform-es2015-object-super',
						'transform-es2015-parameters',
						'transform-es2015-shorthand-properties',
						'transform-es2015-spread',
						'transform-es2015-sticky-regex',
						'transform-es2015-template-literals',
						'transform-es2015-typeof-symbol',
						'transform-es2015-unicode-regex',
						'transform-regenerator',
						'syntax-trailing-function-commas',
						'transform-object-rest-spread',
						'transform-async-to-generator',
						'transform-exponentiation-operator'
					]
				});";

        #region Properties

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        #endregion

        /// <summary>
        /// Loads Babel afresh for every call. On any failure it logs and rethrows, so callers never
        /// take an empty result for the transpiled code.
        /// </summary>
        public string TranspileJs(string code)
        {
            try
            {
                // The context is disposed after each call, so no state carries over between
                // transpilations.
                using (var context = this.GetBabelContext())
                {
                    // Exposes the source as the global "code" that the script reads.
                    context.SetParameter(TranspilerService.ContentParameterName, code);
                    context.Run(TranspilerService.TranspileJsSyntax);
                    // The result object comes back as a dictionary; if it is anything else, the
                    // cast gives null and the lookup throws, which the catch logs and rethrows.
                    var parameter = context.GetParameter(TranspilerService.TransformedContentParameterName) as IDictionary<string, object>;
                    return parameter[TranspilerService.ContentParameterName].ToString();
                }
            }
            catch (Exception exc)
            {
                this.Logger.LogException(exc);
                throw;
            }
        }

        private JavascriptContext GetBabelContext()
        {
            var babelStandalone = Path.Combine(DebugOnDevicesBootstrapper.DebuggingResourcesFolderPath, TranspilerService.BabelStandalone);
            var transpilerSource = this.FileSystemHelper.ReadFileAsText(babelStandalone);
            var context = new JavascriptContext();
            // Running the file defines the Babel global that the transform script calls.
            context.Run(transpilerSource);

            return context;
        }
    }
}

/*
 * Provides shared formatter instances and the ordered list of formatters used for HTTP content.
 */
namespace Telerik.BlackDragon.Common.ServiceModel.Http.Formatting
{
    using System.Net.Http.Formatting;
    
    public static class KnownFormatters
    {
        public static readonly JsonMediaTypeFormatter ApplicationJsonFormatter = new JsonFormatter();
        public static readonly JsonMediaTypeFormatter WelmelinJsonFormatter = new WelmelinJsonFormatter();

        /// <summary>
        /// Order matters because MediaTypeFormatterCollection picks the first formatter that
        /// matches. Stream bodies therefore go to StreamFormatter before either JSON formatter is
        /// tried.
        /// </summary>
        public static readonly MediaTypeFormatter[] Formatters = new MediaTypeFormatter[] 
        {
            new StreamFormatter(),
            WelmelinJsonFormatter,
            ApplicationJsonFormatter
        };
    }
}

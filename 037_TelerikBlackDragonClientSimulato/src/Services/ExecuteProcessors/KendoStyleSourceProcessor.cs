/*
 * When the simulated device is a BlackBerry, intercepts requests for the Kendo mobile stylesheets
 * and returns the local stylesheet with an extra rule appended that gives km-wp-light content,
 * buttons, bars and form fields a white background. For other platforms or other files it returns
 * false and leaves the response to other source processors.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors
{
    public class KendoStyleSourceProcessor : SourceProcessorBase
    {
        public override string Identifier
        {
            get
            {
                return SourceProcessorsConstants.KendoStyleSourceProcessorIdentifier;
            }
        }

        public override bool TryProcess(string resourceName, out HttpStatusCode statusCode, out Stream content)
        {
            statusCode = HttpStatusCode.OK;
            content = Stream.Null;

            if (DeviceDefinition.DevicePlatform == Common.Data.MobileService.DevicePlatform.BlackBerry)
            {
                // Matching by suffix accepts any folder prefix before the file name.
                if (resourceName.EndsWith("kendo.mobile.all.min.css", StringComparison.OrdinalIgnoreCase) ||
                    resourceName.EndsWith("kendo.dataviz.mobile.min.css", StringComparison.OrdinalIgnoreCase))
                {

                    var style = string.Empty;

                    string blackBerryFix = @"html .km-wp-light .km-content,
  html .km-wp-light .km-button,
  html .km-wp-light .km-navbar,
  html .km-wp-light .km-detail,
  html .km-wp-light *:not(.k-label) > input:not(.k-input),
  html .km-wp-light .k-dropdown,
  html .km-wp-light *:not(.k-label) > textarea,
  html .km-wp-light *:not(.k-label) > select {
      background: #fff;
  }";

                    using (Stream localContent = this.GetLocalContent(resourceName))
                    {
                        using (StreamReader streamReader = new StreamReader(localContent))
                        {
                            style += streamReader.ReadToEnd();
                        }
                    }

                    // The extra rules are appended after the original stylesheet, so at equal
                    // specificity they win in the cascade.
                    style += blackBerryFix;

                    // The combined text is re-encoded as UTF-8 and buffered in memory, because the
                    // source stream has already been closed.
                    byte[] styleBytes = Encoding.UTF8.GetBytes(style);
                    content = new MemoryStream(styleBytes);

                    return true;
                }
            }

            return false;
        }
    }
}

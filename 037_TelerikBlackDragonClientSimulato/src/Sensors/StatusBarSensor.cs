/*
 * Simulates the StatusBar service by mapping each method name to a call on the imported
 * IStatusBarService. Several names share a handler: both background-color methods use one, and the
 * three non-default styles all use the light-content handler. Most handlers queue their work on
 * the synchronization context. overlaysWebView and _ready instead call the service directly on the
 * calling thread. Arguments arrive as a JSON array, and only the first element is read.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Simulator.Services;
    using Newtonsoft.Json.Linq;

    public class StatusBarSensor : SimulatorSensorBase
    {
        private const string SensorServiceName = "StatusBar";

        private const string OverlaysWebViewMethodName = "overlaysWebView";
        private const string ShowMethodName = "show";
        private const string HideMethodName = "hide";
        private const string BackgroundColorByNameMethodName = "backgroundColorByName";
        private const string BackgroundColorByHexStringMethodName = "backgroundColorByHexString";
        private const string StyleDefaultMethodName = "styleDefault";
        private const string StyleLightContentMethodName = "styleLightContent";
        private const string StyleBlackTranslucentMethodName = "styleBlackTranslucent";
        private const string StyleBlackOpaqueMethodName = "styleBlackOpaque";
        private const string ReadyMethodName = "_ready";

        /// <summary>
        /// Named colors are looked up without regard to case, so "DarkGray" and "darkgray" both
        /// match. "clear" shares white's value rather than producing transparency.
        /// </summary>
        private static readonly Dictionary<string, string> colorNameToColorValues = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
                                                                          {
                                                                              { "black", "#000000" },
                                                                              { "darkGray", "#A9A9A9" },
                                                                              { "lightGray", "#D3D3D3" },
                                                                              { "white", "#FFFFFF" },
                                                                              { "gray", "#808080" },
                                                                              { "red", "#FF0000" },
                                                                              { "green", "#008000" },
                                                                              { "blue", "#0000FF" },
                                                                              { "cyan", "#00FFFF" },
                                                                              { "yellow", "#FFFF00" },
                                                                              { "magenta", "#FF00FF" },
                                                                              { "orange", "#FFA500" },
                                                                              { "purple", "#800080" },
                                                                              { "brown", "#A52A2A" },
                                                                              { "clear", "#FFFFFF" }
                                                                          };

        [Import]
        public IStatusBarService StatusBarService { get; set; }

        public override string ServiceName
        {
            get
            {
                return SensorServiceName;
            }
        }

        public StatusBarSensor()
        {
            // Some keys point to the same handler. For example, styleBlackTranslucent and
            // styleBlackOpaque both apply light content, just like styleLightContent.
            this.methods.AddRange(new Dictionary<string, Action<CallbackInvocator, string>>
                                  {
                                      { OverlaysWebViewMethodName, this.OverlayWebView },
                                      { ShowMethodName, this.Show },
                                      { HideMethodName, this.Hide },
                                      { BackgroundColorByNameMethodName, this.ChangeBackgroundColor },
                                      { BackgroundColorByHexStringMethodName, this.ChangeBackgroundColor },
                                      { StyleDefaultMethodName, this.SetDefaultStyle },
                                      { StyleLightContentMethodName, this.SetLightContentStyle },
                                      { StyleBlackTranslucentMethodName, this.SetLightContentStyle },
                                      { StyleBlackOpaqueMethodName, this.SetLightContentStyle },
                                      { ReadyMethodName, this.ReadyEventHandler },
                                  });
        }

        private void OverlayWebView(CallbackInvocator invocator, string argument)
        {
            // Parsing happens on the caller's thread, so malformed JSON throws directly to the
            // caller. An empty array, or a first element that does not parse as a bool, leaves the
            // overlay unchanged.
            var argumentsArray = JArray.Parse(argument);
            bool overlaysWebView;
            if (argumentsArray.Count > 0 && bool.TryParse(argumentsArray[0].ToString(), out overlaysWebView))
            {
                this.StatusBarService.ChangeOverlay(overlaysWebView);
            }
        }

        private void Show(CallbackInvocator invocator, string argument)
        {
            // Show and Hide ignore their arguments and send no reply through the invocator.
            TaskFactories.SynchronizationContextFactory.StartNew(() => this.StatusBarService.ChangeVisibility(true));
        }

        private void Hide(CallbackInvocator invocator, string argument)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() => this.StatusBarService.ChangeVisibility(false));
        }

        private void ChangeBackgroundColor(CallbackInvocator invocator, string argument)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() =>
            {
                // Here parsing happens inside the queued task, so parse failures stay in that task
                // instead of reaching the caller.
                var argumentsArray = JArray.Parse(argument);
                if (argumentsArray.Count > 0)
                {
                    var colorData = argumentsArray[0].ToString();
                    if (!string.IsNullOrEmpty(colorData))
                    {
                        // A value starting with "#" is passed through as a hex string without
                        // checking. Any other value must be a known color name. For example,
                        // "orange" is replaced by its table entry before being applied.
                        if (!colorData.StartsWith("#"))
                        {
                            string colorValue;
                            if (!colorNameToColorValues.TryGetValue(colorData, out colorValue))
                            {
                                // An unknown name throws inside the queued task, so the caller
                                // does not receive this exception, and the background color stays
                                // as it was.
                                throw new InvalidOperationException(string.Format("Cannot convert value {0} to color.", colorData));
                            }

                            colorData = colorValue;
                        }

                        this.StatusBarService.ChangeBackgroundColor(colorData);
                    }
                }
            });
        }

        /// <summary>
        /// The default style sets isLightContent to false. Every other style method routes to
        /// SetLightContentStyle.
        /// </summary>
        private void SetDefaultStyle(CallbackInvocator invocator, string argument)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() => this.StatusBarService.SetContentStyle(isLightContent: false));
        }

        private void SetLightContentStyle(CallbackInvocator invocator, string argument)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() => this.StatusBarService.SetContentStyle(isLightContent: true));
        }

        /// <summary>
        /// This runs synchronously on the caller's thread, ignores its arguments, and sends no
        /// reply.
        /// </summary>
        private void ReadyEventHandler(CallbackInvocator invocator, string argument)
        {
            // If cordova enables and hides the status bar, the webview doesn't update its layout
            // so we need to set this to false to make things like 100% height work and prevent elements under the status bar to be inaccessible.
            // It seems that this happens with every cordova app, on every platform (try it on device).
            this.StatusBarService.ChangeOverlay(doOverlay: false);
        }
    }
}

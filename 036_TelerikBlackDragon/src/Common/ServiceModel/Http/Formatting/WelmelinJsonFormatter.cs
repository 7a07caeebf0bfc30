namespace Telerik.BlackDragon.Common.ServiceModel.Http.Formatting
{
    using Newtonsoft.Json;

    public class WelmelinJsonFormatter : JsonFormatter
    {
        public WelmelinJsonFormatter()
        {
            // The inherited JSON media types are cleared, so this formatter answers only to the
            // Welmelin media type.
            this.SupportedMediaTypes.Clear();
            this.SupportedMediaTypes.Add(KnownMediaTypes.WelmelinJson);
            // Objects are written with a $type property and read back by the type named there.
            this.SerializerSettings.TypeNameHandling = TypeNameHandling.Objects;
        }
    }
}

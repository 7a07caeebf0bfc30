namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// A template parameter: its bare name (without dollar signs) and the value put in its place.
    /// </summary>
    public class TemplateArgument
    {
        public TemplateArgument(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}

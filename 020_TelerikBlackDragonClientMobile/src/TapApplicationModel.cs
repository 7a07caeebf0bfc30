/*
 * Immutable model that copies a TapApplication's name, identifier and description into read-only
 * properties.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using Common.Data;

    public class TapApplicationModel
    {
        public TapApplicationModel(string projectName, string id, string description)
        {
            this.Name = projectName;
            this.Id = id;
            this.Description = description;
        }

        public string Name { get; private set; }

        public string Id { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// Copies the three values without checks, so a null argument throws on the first member
        /// access.
        /// </summary>
        public static TapApplicationModel FromTapApplication(TapApplication tapApplication)
        {
            return new TapApplicationModel(tapApplication.Name, tapApplication.Id, tapApplication.Description);
        }
    }
}

namespace Telerik.BlackDragon.Client.Documents
{
    /// <summary>
    /// The control the host shows for a document that cannot be edited as text.
    /// </summary>
    public interface IBinaryViewControl
    {
    }
}

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Four result sort orders; Distance is zero and the default.
    /// </summary>
    public enum SortOrder
    {
        Distance,
        Popularity,
        Rating,
        Relevance
    }
}

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Travel modes Driving and Walking; Driving is zero and the default.
    /// </summary>
    public enum TravelMode
    {
        Driving,
        Walking
    }
}

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    /// <summary>
    /// Positions in the JSON array of arguments that a plugin call carries.
    /// </summary>
    public static class ArgumentIndex
    {
        public const int FirstArgument = 0;
        public const int SecondArgument = 1;
        public const int ThirdArgument = 2;
        public const int FourthArgument = 3;
    }
}

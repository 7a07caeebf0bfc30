namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// How closely a geocoding result matches the request. The names match the map services' values.
    /// </summary>
    public enum Confidence
    {
        High = 0,
        Medium = 1,
        Low = 2
    }

    /// <summary>
    /// How a search filter compares a property with a value. The names match the map services' values.
    /// </summary>
    public enum CompareOperator
    {
        Equals = 0,
        GreaterThan = 1,
        GreaterThanOrEquals = 2,
        LessThan = 3,
        LessThanOrEquals = 4
    }

    /// <summary>
    /// The kind of maneuver an itinerary item describes. The names match the map services' values.
    /// </summary>
    public enum ManeuverType
    {
        None = 0,
        Unknown = 1,
        DepartStart = 2,
        DepartIntermediateStop = 3,
        DepartIntermediateStopReturning = 4,
        ArriveFinish = 5,
        ArriveIntermediateStop = 6,
        TurnLeft = 7,
        TurnRight = 8,
        TurnBack = 9,
        UTurn = 10,
        TurnToStayLeft = 11,
        TurnToStayRight = 12,
        BearLeft = 13,
        BearRight = 14,
        KeepToStayLeft = 15,
        KeepToStayRight = 16,
        KeepToStayStraight = 17,
        KeepLeft = 18,
        KeepRight = 19,
        KeepStraight = 20,
        Take = 21,
        TakeRampLeft = 22,
        TakeRampRight = 23,
        TakeRampStraight = 24,
        KeepOnrampLeft = 25,
        KeepOnrampRight = 26,
        KeepOnrampStraight = 27,
        Merge = 28,
        Continue = 29,
        RoadNameChange = 30,
        EnterRoundabout = 31,
        ExitRoundabout = 32,
        TurnRightThenTurnRight = 33,
        TurnRightThenTurnLeft = 34,
        TurnRightThenBearRight = 35,
        TurnRightThenBearLeft = 36,
        TurnLeftThenTurnLeft = 37,
        TurnLeftThenTurnRight = 38,
        TurnLeftThenBearLeft = 39,
        TurnLeftThenBearRight = 40,
        BearRightThenTurnRight = 41,
        BearRightThenTurnLeft = 42,
        BearRightThenBearRight = 43,
        BearRightThenBearLeft = 44,
        BearLeftThenTurnLeft = 45,
        BearLeftThenTurnRight = 46,
        BearLeftThenBearRight = 47,
        BearLeftThenBearLeft = 48,
        RampThenHighwayRight = 49,
        RampThenHighwayLeft = 50,
        RampToHighwayStraight = 51,
        EnterThenExitRoundabout = 52,
        BearThenMerge = 53,
        TurnThenMerge = 54,
        BearThenKeep = 55,
        Transfer = 56,
        Wait = 57,
        TakeTransit = 58,
        Walk = 59
    }

    /// <summary>
    /// The kind of warning attached to an itinerary item. The names match the map services' values.
    /// </summary>
    public enum ItineraryWarningType
    {
        Accident = 0,
        AdminDivisionChange = 1,
        BlockedRoad = 2,
        CheckTimetable = 3,
        Congestion = 4,
        CountryChange = 5,
        DisabledVehicle = 6,
        GateAccess = 7,
        GetOffTransit = 8,
        GetOnTransit = 9,
        IllegalUTurn = 10,
        MassTransit = 11,
        Miscellaneous = 12,
        NoIncident = 13,
        None = 14,
        Other = 15,
        OtherNews = 16,
        OtherTrafficIncidents = 17,
        PlannedEvent = 18,
        PrivateRoad = 19,
        RestrictedTurn = 20,
        RoadClosures = 21,
        RoadHazard = 22,
        ScheduledConstruction = 23,
        SeasonalClosures = 24,
        Tollbooth = 25,
        TollRoad = 26,
        TrafficFlow = 27,
        UnpavedRoad = 28,
        UnscheduledConstruction = 29,
        Weather = 30
    }
}

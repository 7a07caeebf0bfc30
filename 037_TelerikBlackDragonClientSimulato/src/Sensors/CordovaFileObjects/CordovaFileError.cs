/*
 * File error codes with explicit values 1 through 12; no member is zero, so
 * default(CordovaFileError) matches no named value.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    internal enum CordovaFileError
    {
        NotFound = 1,
        Security = 2,
        Abort = 3,
        NotReadable = 4,
        Encoding = 5,
        NoModificationAllowed = 6,
        InvalidState = 7,
        Syntax = 8,
        InvalidModification = 9,
        QuotaExceeded = 10,
        TypeMismatch = 11,
        PathExists = 12
    }
}

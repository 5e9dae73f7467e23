/*
 * Shared enums, delegates and constants for login results, vehicle and flag callbacks, status
 * messages and file operations.
 */
namespace DriverApp.Models
{
    public enum LoginResult { Success, Invalid, Network };
    public delegate void VehicleFlagEventHandler(bool Result, VehicleModel Vehicle, bool CompletedChecks);
    public delegate void FlagEventHandler(bool Result);
    public delegate void MessageHandler(int Status, string Message);
    /// <summary>
    /// Handlers send back both a success flag and a file name through ref parameters instead of a
    /// return value.
    /// </summary>
    public delegate void FileSuccessHandler(ref bool Success, ref string Filename);
    public static class MessageLevel { public const int Error = 0; }
    public enum BrandEnum { Default, Belrivex, Raldatec, RennoMex}
}

/*
 * The values that the agent's messages and the desktop app's operations carry.
 */
namespace TALRORO.Common.Enums
{
    /// <summary>
    /// The status that the service sends back to the cloud, as its number.
    /// </summary>
    public enum EnumResult
    {
        OK = 0,
        NotFound = 1,
        Exception = 2,
        NotAuthenticated = 3,
        Failed = 4,
    }

    public enum EnumUserType
    {
        AnyUser = 0,
    }

    /// <summary>
    /// What an operation on the selected users did, reported to the main window when it ends.
    /// </summary>
    public enum ADActionType
    {
        Import,
        ImportWithNoSSO,
        Edit,
        EnableSSO,
        DisableSSO,
        Delete,
    }
}

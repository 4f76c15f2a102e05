namespace PribeTia
{
    /// <summary>
    /// The numeric values are explicit, and Unknown is -1, so renumbering would change any values
    /// stored or compared as integers.
    /// </summary>
    public enum ProcessingState
    {
        Unknown = -1,
        Success = 0,
        MarkedForPickup = 1,
        Transmitting = 2,
        Error = 3,
        HistoricRecord = 4
    }

    /// <summary>
    /// The lab API version that goes out in the x-api-version header.
    /// </summary>
    public class ApiVersion
    {
        private readonly string _version;

        public ApiVersion(string version)
        {
            _version = version;
        }

        public override string ToString()
        {
            return _version;
        }
    }

    /// <summary>
    /// The lab service's StatusCode values that the engine tells apart.
    /// </summary>
    public static class StatusCode
    {
        public const int Success = 0;
        public const int Informational = 3;
    }

    public static class Definitions
    {
        /// <summary>
        /// The current version of PribeTia Core
        /// </summary>
        public const string CurrentVersion = "1.6.2";
    }
}

namespace PribeTia.Models
{
    /// <summary>
    /// Simple enum to define our module type
    /// </summary>
    public enum MapperModule
    {
        /// <summary>
        /// Each module keeps a fixed integer value, so existing entries should not be reordered.
        /// </summary>
        OrderHeader = 0,
        Patient = 1,
        ShipToPat = 2,
        ShipToLoc = 3
    }

    /// <summary>
    /// Simple enum to define our phone type
    /// </summary>
    public enum PhoneType
    {
        /// <summary>
        /// These values are independent of the PhoneTypeId numbers 2 and 3 sent to the service in
        /// Phone.cs.
        /// </summary>
        Home = 0,
        Cell = 1,
        Work = 2,
        Fax = 3,
        Other = 4
    }
}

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

/*
 * Gathers the XML namespaces of the API's data contracts as compile-time constants. Each one is
 * BasicRequest.ApiXmlNamespaceRoot followed by "Group/Type", and they sit in nested static classes
 * per group, so code names one as Namespaces.Orders.Order. Because each is const, a value can
 * appear in attribute arguments. It is also copied into every assembly that uses it when that
 * assembly is compiled, so a change to the root or a path needs those assemblies rebuilt. The
 * concatenation compiles only because ApiXmlNamespaceRoot is itself a constant.
 */
using SysaRio.Api.ServiceModel.Channels;

namespace SysaRio.Api.Helpers
{
    /// <summary>
    /// The XML namespaces of the data contracts, in the pattern of "api/Patients/Patient".
    /// </summary>
    public static class Namespaces
    {
        /// <summary>
        /// For example, this value is the root followed by "Addresses/Address".
        /// </summary>
        public static class Addresses { public const string Address = BasicRequest.ApiXmlNamespaceRoot + "Addresses/Address"; }
        /// <summary>
        /// Groups with several contracts hold one constant per contract, all under the same folder
        /// segment.
        /// </summary>
        public static class ClientProductMappings
        {
            public const string ClientContactLensProductMapping = BasicRequest.ApiXmlNamespaceRoot + "ClientProductMappings/ClientContactLensProductMapping";
            public const string ClientProductMapping = BasicRequest.ApiXmlNamespaceRoot + "ClientProductMappings/ClientProductMapping";
        }
        public static class ProductConfigurations
        {
            public const string ConfigurationRanges = BasicRequest.ApiXmlNamespaceRoot + "ProductConfigurations/ConfigurationRanges";
            public const string ExplicitConfiguration = BasicRequest.ApiXmlNamespaceRoot + "ProductConfigurations/ExplicitConfiguration";
        }
        public static class Doctors { public const string Doctor = BasicRequest.ApiXmlNamespaceRoot + "Doctors/Doctor"; }
        public static class Exams { public const string Exam = BasicRequest.ApiXmlNamespaceRoot + "Exams/Exam"; }
        public static class Locations { public const string Location = BasicRequest.ApiXmlNamespaceRoot + "Locations/Location"; }
        /// <summary>
        /// Notification and NotificationRecipient share the "Notifications/" segment and differ
        /// only in their last part.
        /// </summary>
        public static class Notifications
        {
            public const string Notification = BasicRequest.ApiXmlNamespaceRoot + "Notifications/Notification";
            public const string NotificationRecipient = BasicRequest.ApiXmlNamespaceRoot + "Notifications/NotificationRecipient";
        }
        public static class Orders { public const string Order = BasicRequest.ApiXmlNamespaceRoot + "Orders/Order"; }
        public static class OrderLines { public const string OrderLine = BasicRequest.ApiXmlNamespaceRoot + "OrderLines/OrderLine"; }
        public static class Phones { public const string Phone = BasicRequest.ApiXmlNamespaceRoot + "Phones/Phone"; }
    }
}

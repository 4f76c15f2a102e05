/*
 * Builds the shipping details for an order and makes sure its ship-to address exists in the remote
 * service. PopulateShipping fetches the "Standard" shipping method, then picks the patient's or
 * the location's address according to o.ShipToPat. It turns that address into an AddressResult,
 * and the matching Match method returns the id of the stored address. SetShipToAddress is a
 * separate step that links an order header to that id, so it needs the ShippingAddressId that
 * PopulateShipping produced.
 */
using System;
using System.Linq;
using System.Net.Http;
using SysaRio.Api.DataTransfer;

namespace PribeTia.Models
{
    /// <summary>
    /// Simple little shipping class for holding
    /// shipping method and address details.
    /// </summary>
    public class Shipping
    {
        public bool IsShipToPatient { get; set; }
        public int ShippingAddressId { get; set; }
        public ShippingMethodResult ShippingMethodResult { get; set; }
        public BasicResponse<AddressResult> AddressResult { get; set; }
        public AddressResult ShippingAddress { get; set; }

        public static Shipping PopulateShipping(Order o)
        {
            // The response's Result is stored without checking its status code, so a failed lookup
            // leaves whatever Result holds in ShippingMethodResult.
            BasicResponse<ShippingMethodResult> response =
                ApiConnector.Request<ShippingMethodResult>("ShippingMethods/?myId=Standard");

            Shipping s = new Shipping
            {
                ShippingMethodResult = response.Result,
                IsShipToPatient = o.ShipToPat
            };

            Address address = o.ShipToPat ? o.Patient.PatientAddress : o.Location.LocationAddress;

            // Create our shipping address
            s.ShippingAddress = BuildAddressResult(address);

            // Both Match methods set Id on s.ShippingAddress itself, so after this call the
            // Shipping instance holds the id in two places.
            s.ShippingAddressId = o.ShipToPat ?
                MatchAddressIdShiptoPat(o, s) : MatchAddressIdShiptoLoc(o, s);

            return s;
        }

        /// <summary>
        /// Sends a PATCH with the order id and address id in the path and no request body; the
        /// result is ignored.
        /// </summary>
        public static void SetShipToAddress(int newOrderId, int shippingAddressId)
        {
            ApiConnector.Request(string.Format("OrderHeaders/{0}/!setShipToAddressId={1}", newOrderId, shippingAddressId),
                Net.Http.HttpMethod.Patch);
        }

        static int MatchAddressIdShiptoPat(Order o, Shipping s)
        {
            int id = 0;
            // This is the same object as s.ShippingAddress, not a copy, so assigning its Id below
            // also changes the Shipping instance.
            AddressResult shipping_address = s.ShippingAddress;
            int SellazaPersonId = o.Patient.NewPersonId;

            // Match the address we have with one of the users results
            foreach (AddressResult ar in o.Patient.SellazaAddressResults)
            {
                // The first equal address wins and the loop stops, so a duplicate later in the
                // list is never used.
                if (s.ShippingAddress.Equals(ar))
                {
                    id = ar.Id;
                    break;
                }
            }

            // An id of 0 means no stored address compared equal, so a new one is created.
            if (id == 0)
            {
                // Address doesn't yet exist
                BasicResponse<int> response = ApiConnector.Request<int>("Addresses/", HttpMethod.Post, shipping_address);

                shipping_address.Id = response.Result;

                // This PATCH uses the id returned by the POST, so it must come after the POST.
                ApiConnector.Request(string.Format("Addresses/{0}/!setPersonId={1}", shipping_address.Id, SellazaPersonId),
                    Net.Http.HttpMethod.Patch);
            }
            else
            {
                shipping_address.Id = id;
                // Address does exist... But let's update it anyways just so that it's fresh
                ApiConnector.Request(string.Format("Addresses/{0}/", shipping_address.Id), HttpMethod.Put, shipping_address);
            }

            return shipping_address.Id;
        }

        static int MatchAddressIdShiptoLoc(Order o, Shipping s)
        {
            int id = 0;
            AddressResult shipping_address = s.ShippingAddress;

            // Match the address we have with one of the users results
            foreach (AddressResult ar in o.Location.SellazaAddressResults)
            {
                if (shipping_address.Equals(ar))
                {
                    id = ar.Id;
                    break;
                }
            }

            if (id == 0)
            {
                // Address doesn't yet exist
                BasicResponse<int> response = ApiConnector.Request<int>("Addresses/", HttpMethod.Post, shipping_address);

                shipping_address.Id = response.Result;

                // Same flow as the patient branch, but the new address is attached to the location
                // through setLocationId.
                ApiConnector.Request(string.Format("Addresses/{0}/!setLocationId={1}", shipping_address.Id, o.Location.LocationId),
                    Net.Http.HttpMethod.Patch);
            }
            else
            {
                shipping_address.Id = id;
                // Address does exist... But let's update it anyways just so that it's fresh
                ApiConnector.Request(string.Format("Addresses/{0}/", shipping_address.Id), HttpMethod.Put, shipping_address);
            }

            return shipping_address.Id;
        }

        static AddressResult BuildAddressResult(Address a)
        {
            // IsShipping is always true here, and Lines is an array copied from a.AddressList.
            return new AddressResult
            {
                AddressTypeId = 7,
                CountryCode = 840,
                IsShipping = true,
                Lines = a.AddressList.ToArray()
            };
        }
    }
}

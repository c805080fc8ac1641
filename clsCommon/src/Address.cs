/*
 * Holds one postal address as five public string fields, filled once by the constructor; OwnerData
 * reads them to build its formatted address text.
 */
namespace FIRE
{
    public class Address {

        public string StreetAddress;
        public string AddressLine2;
        public string City;
        public string State;
        public string Zipcode;


        public Address(string streetAddress, string addressLine2, string city, string state, string zipcode) {

            StreetAddress = streetAddress;
            AddressLine2 = addressLine2;
            City = city;
            State = state;
            Zipcode = zipcode;

        }

    }
}

/*
 * Holds the owner's name, address, phone, state license and insurance details, exposes each
 * through a read-only property, and builds multi-line name and address text from the stored
 * Address.
 */
using System;

namespace FIRE
{
    public class OwnerData {

        public string _Name;
        /// <summary>
        /// Every address property and both formatted texts read through this object, so it must be
        /// set before any of them is used.
        /// </summary>
        public Address _Address;
        public string _PhoneNumber;
        public string _StateLincenseInfo;
        public string _InsuranceCoInfo;
     
        /// <summary>
        /// Joins the street line, then the second address line only when it is non-empty, then a
        /// final line of city, a comma, state, a space and zip.
        /// </summary>
        public string FormattedData {
        
            get {
            
                string s = StreetAddress + Environment.NewLine;
                if (AddressLine2.Length > 0)
                    s = s + AddressLine2 + Environment.NewLine;
                s = s + City + ", " + State + " " + Zipcode;
                return s;
            
            }

        }

        public string Name {

            get {
                return _Name;
            }
        }

        public string StreetAddress {

            get {
                return _Address.StreetAddress;
            }
        }

        public string AddressLine2 {

            get {
                return _Address.AddressLine2;
            }
        }

        public string City {

            get {
                return _Address.City;
            }
        }

        public string State {

            get {
                return _Address.State;
            }
        }

        public string Zipcode {

            get {
                return _Address.Zipcode;
            }
        }

        public string PhoneNumber {

            get {
                return _PhoneNumber;
            }
        }

        public string StateLicenseInformation {

            get {
                return _StateLincenseInfo;
            }
        }

        public string InsuranceInformation {

            get {
                return _InsuranceCoInfo;
            }
        }

        /// <summary>
        /// Same layout as FormattedData, with the owner's name as an extra first line;
        /// BoundBookEntry.disSellerNameAddr shows this text.
        /// </summary>
        public string NameAddr
        {
            get {

                string s = _Name + Environment.NewLine;
                s = s + _Address.StreetAddress + Environment.NewLine;
                if (_Address.AddressLine2.Length > 0)
                    s = s + _Address.AddressLine2 + Environment.NewLine;
                s = s + _Address.City + ", " + _Address.State + " " + _Address.Zipcode;
                return s;
            }
        }

    }
}

/*
 * Splits an address of the form "street words city, state zip" into parts, keeping the original
 * text in EntireAddress. The string constructor stores the text and parses it at once; the
 * parameterless one leaves every field null.
 */
using System;
using System.Text.RegularExpressions;

namespace RalmeNo.Export
{
    public class SweetsProjectDataAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zipcode { get; set; }
        public string EntireAddress { get; set; }

        public  SweetsProjectDataAddress()
        {
            
        }
        public SweetsProjectDataAddress(string address)
        {
            EntireAddress = address;
            FormatAddress(address);
        }

        /// <summary>
        /// Format complete address 
        /// </summary>
        /// <param name="address"></param>
        public void FormatAddress(string address)
        {
            // Null or empty input returns early and leaves all four fields as they were.
            if (string.IsNullOrEmpty(address))
            {
                return;
            }

            var projectAddress = address.Replace(Environment.NewLine, " ");
            var street = string.Empty;
            var city = string.Empty;
            var state = string.Empty;
            var zip = string.Empty;

            try
            {
                var splitedAddress = projectAddress.Trim()
                    .Split(new[] { ',' });
                var splitedStreet = splitedAddress[0].Trim()
                    .Split(new[] { ' ' });

                // Every word but the last becomes the street, joined by single spaces: "A B C D"
                // gives street "A B C".
                for (int i = 0; i < splitedStreet.Length - 1; i++)
                {
                    street += splitedStreet[i];

                    if (i < splitedStreet.Length - 2)
                    {
                        street = string.Concat(street, ' ');
                    }
                }
                // The last word before the first comma is the city, so a two-word city keeps only
                // its last word.
                city = splitedStreet[splitedStreet.Length - 1].Trim();

                // The lazy state group takes the text before the first five-digit run; zip is
                // those digits plus any "-dddd" parts, so "E 12345-6789" gives state "E" and zip
                // "12345-6789".
                Regex regexZipCode = new Regex(@"(?<state>.+?)(?<zip>\d{5}(-\d{4})*)");
                // Input with no comma makes this index throw, and the catch below blanks all four
                // fields.
                Match mchZip = regexZipCode.Match(splitedAddress[1].Trim());
                // With no match, state and zip stay empty while street and city are still stored.
                if (mchZip.Success)
                {
                    state = mchZip.Groups["state"].Value.Trim();
                    zip = mchZip.Groups["zip"].Value.Trim();
                }
                Street = street;
                City = city;
                State = state;
                Zipcode = zip;
            }

            catch (Exception)
            {
                Street = string.Empty;
                City = string.Empty;
                State = string.Empty;
                Zipcode = string.Empty;
            }
        }
    }
}

/*
 * Models the JSON body of a redeem call. A root object holds an array of redeem entries, and each
 * entry names the customer by external id and gives the points, a transaction number, optional
 * named custom fields and notes.
 */
namespace DALSALOR
{
    /// <summary>
    /// Body of the redeem call. Json.NET sends the property names exactly as written here.
    /// </summary>
    public class RedeemPointsRequest
    {
        public Root root { get; set; }

        public class Root
        {
            public Redeem[] redeem { get; set; }
        }

        public class Redeem
        {
            public Customer customer { get; set; }
            /// <summary>
            /// Declared as int, so this field can carry only whole points; a fractional amount
            /// cannot be sent here.
            /// </summary>
            public int points_redeemed { get; set; }
            public string transaction_number { get; set; }
            public Custom_Fields custom_fields { get; set; }
            public string notes { get; set; }
        }

        public class Customer
        {
            public string external_id { get; set; }
        }

        public class Custom_Fields
        {
            public Field[] field { get; set; }
        }

        public class Field
        {
            public string name { get; set; }
            public string value { get; set; }
        }
    }
}

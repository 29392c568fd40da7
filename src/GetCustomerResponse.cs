namespace DALSALOR
{
    /// <summary>
    /// Answer to the customer lookup: the member's profiles, address fields and, with embed=points,
    /// the points summary.
    /// </summary>
    public class GetCustomerResponse
    {
        public Profile[] profiles { get; set; }
        public ExtendedFields extendedFields { get; set; }
        public PointsSummary pointsSummary { get; set; }

        public class Profile
        {
            public string firstName { get; set; }
            public string lastName { get; set; }
            public Identifier[] identifiers { get; set; }
        }

        /// <summary>
        /// One way to reach the member, such as type "mobile" or "email".
        /// </summary>
        public class Identifier
        {
            public string type { get; set; }
            public string value { get; set; }
        }

        public class ExtendedFields
        {
            public string sub_area { get; set; }
            public string city { get; set; }
            public string zip { get; set; }
            public string state { get; set; }
        }

        public class PointsSummary
        {
            public decimal loyaltyPoints { get; set; }
            public decimal programPointsToCurrencyRatio { get; set; }
        }
    }
}

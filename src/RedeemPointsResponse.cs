namespace DALSALOR
{
    /// <summary>
    /// Answer to the redeem call. success is the string "true" or "false", both for the call and
    /// for the redeemed item.
    /// </summary>
    public class RedeemPointsResponse
    {
        public Response response { get; set; }

        public class Response
        {
            public Status status { get; set; }
            public Responses responses { get; set; }
        }

        public class Status
        {
            public string success { get; set; }
            public int code { get; set; }
            public string message { get; set; }
        }

        public class Responses
        {
            public Points points { get; set; }
        }

        public class Points
        {
            public Status item_status { get; set; }
            public string redemption_id { get; set; }
        }
    }
}

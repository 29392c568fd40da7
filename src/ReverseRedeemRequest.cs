namespace DALSALOR
{
    /// <summary>
    /// Body of the reverse call, which gives back points of an earlier redemption.
    /// </summary>
    public class ReverseRedeemRequest
    {
        public string redemptionId { get; set; }
        public decimal? pointsToBeReversed { get; set; }
        public Identifier identifier { get; set; }

        public class Identifier
        {
            public string type { get; set; }
            public string value { get; set; }
        }
    }
}

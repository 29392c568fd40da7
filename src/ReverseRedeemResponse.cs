namespace DALSALOR
{
    /// <summary>
    /// Answer to the reverse call.
    /// </summary>
    public class ReverseRedeemResponse
    {
        public string reversalId { get; set; }
    }
}

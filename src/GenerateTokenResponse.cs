namespace DALSALOR
{
    /// <summary>
    /// Answer to the token call. Its accessToken authorizes the business call that follows.
    /// </summary>
    public class GenerateTokenResponse
    {
        public Data data { get; set; }

        public class Data
        {
            public string accessToken { get; set; }
        }
    }
}

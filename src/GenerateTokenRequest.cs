namespace DALSALOR
{
    /// <summary>
    /// Body of the token call: the API key and secret from app settings.
    /// </summary>
    public class GenerateTokenRequest
    {
        public string key { get; set; }
        public string secret { get; set; }
    }
}

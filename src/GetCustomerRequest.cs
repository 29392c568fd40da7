namespace DALSALOR
{
    /// <summary>
    /// Fields of the customer lookup. CallDALSALOR sends them as the query string.
    /// </summary>
    public class GetCustomerRequest
    {
        public string identifierValue { get; set; }
        public string identifierName { get; set; }
        public string source { get; set; }
        public string embed { get; set; }
    }
}

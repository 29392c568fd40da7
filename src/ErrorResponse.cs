namespace DALSALOR
{
    /// <summary>
    /// The provider's error body: an errors array, or a response.status block.
    /// </summary>
    public class ErrorResponse
    {
        public Error[] errors { get; set; }
        public Response response { get; set; }

        public class Error
        {
            public int code { get; set; }
            public string message { get; set; }
        }

        public class Response
        {
            public Status status { get; set; }
        }

        public class Status
        {
            public int code { get; set; }
            public string message { get; set; }
        }
    }
}

// Stand-in for the loyalty engine's status catalogue. Each entry is "code|detail template|status
// message", as the adapter's PopulateStatus splits it.
namespace MarsFramework
{
    public static class ErrorFields
    {
        public const string SUCCESS = "200|Request completed|Success";
        public const string FAIL = "400|The points provider refused the request|Error";
        public const string PROCESS_FAILURE = "500|{ErrorCode} {ErrorDescription} calling {ExternalServiceCallName}|Error";
        public const string NOT_IMPLEMENTED = "501|The operation is not implemented by this points bank|Not Implemented";
        public const string SUBSYTEM_EXCEPTION = "502|The points provider's answer could not be processed|Error";
        public const string TIMEOUT = "504|The points provider did not answer in time|Timeout";
    }

    public enum Severity
    {
        Information,
        Error
    }
}

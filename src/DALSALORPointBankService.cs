/*
 * Serves loyalty points operations for the host framework by calling an external HTTP provider.
 * Account info, demographics and point balance share one customer lookup, while redeem, cancel and
 * return post transactions; the remaining interface operations answer with a not-implemented
 * status. Each public entry unpacks an ImplementationDataObject and turns any escaped exception
 * into a process-failure status. Below it, a validate step, a Process step and an Invoke step run
 * in that order. Invoke fetches an access token, makes the business call through CallDALSALOR and
 * maps provider errors to a ServiceStatus. The fields marsEvent, providerEvent and uri hold only
 * the current operation's values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Obvifen.MMS.Entities.Core;
using Obvifen.MMS.Entities.PointsBank;
using Obvifen.MMS.Entities.Performance;
using Obvifen.MMS.Entities.Performance.Interfaces;
using MarsFramework;
using MarsFramework.Entities;
using MarsFramework.Interfaces;
using System.Web.Script.Serialization;
using MarsFramework.Helpers;
using System.Configuration;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Collections;
using Obvifen.MMS.Entities;
using System.Web;
using System.Collections.Specialized;
using System.Security.Cryptography;

namespace DALSALOR
{
    /// <summary>
    /// Implements IPointsBankImpl and derives from MarshalByRefObject, so an instance can be used
    /// by reference across an application-domain boundary. Every operation writes the instance
    /// fields marsEvent, providerEvent and uri, so one instance always carries the state of
    /// whichever operation ran last.
    /// </summary>
    public class DALSALORPointBankService : MarshalByRefObject, IPointsBankImpl
    {
        /// <summary>
        /// Parent event of the operation in progress. Each operation assigns it from the caller's
        /// IEvent before validation. InitializeProviderEvent takes its ClientName and uses it as
        /// the parent of every HTTP child event, and the public wrappers log their caught
        /// exceptions against it.
        /// </summary>
        private IEvent marsEvent;
        /// <summary>
        /// This is the child event for the HTTP call in progress. CallDALSALOR replaces it for each
        /// call, so after a token call followed by a business call it refers to the business call.
        /// </summary>
        private IEvent providerEvent;
        /// <summary>
        /// Copied into the providerTransactionId value of each successful result, either as an
        /// account parameter or in the transaction information. It starts as an empty string.
        /// </summary>
        private string correlationID = string.Empty;
        /// <summary>
        /// One JavaScriptSerializer is reused for the customer request, the token and customer
        /// responses and the error bodies. The redeem and reverse request bodies are written with
        /// Newtonsoft's JsonConvert instead.
        /// </summary>
        private JavaScriptSerializer serializer = new JavaScriptSerializer();
        /// <summary>
        /// Endpoint of the current HTTP step. Each Invoke method sets it from configuration before
        /// the token call and again before the business call, then passes it to CallDALSALOR.
        /// </summary>
        private string uri;

        #region IDisposable implementation

        /// <summary>
        /// Set by the first Dispose call. No resources are held, so disposal only sets this flag.
        /// </summary>
        bool disposed;

        // Use C# destructor syntax for finalization code.
        ~DALSALORPointBankService()
        {
            // Passes false so that only unmanaged cleanup would run when the garbage collector
            // finalizes the object.
            Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            // After an explicit Dispose the finalizer has nothing left to do, so the object is
            // taken off the finalization queue.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposeManagedResources)
        {
            // The guard makes repeated Dispose calls harmless, because the flag is set only the
            // first time.
            if (!disposed)
            {
                //Dispose any unmanaged objects before setting to null - Not used as of now
                this.disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Gets the status code.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <returns></returns>
        private long GetStatusCodeFromErrorMessage(string errorMessage)
        {
            // Reads the leading numeric segment of a pipe-delimited status string. For example
            // "500|text|Error" gives 500, while "Unknown Error|x", an empty string or null gives
            // 0. The Process methods compare a call's StatusCode with this value for
            // ErrorFields.SUCCESS to decide whether the call succeeded.
            long statusCode = 0;
            try
            {

                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    string[] parameters = errorMessage.Split('|');
                    if (parameters.Length > 0)
                    {
                        // TryParse is used so that a non-numeric first segment yields 0 instead of
                        // throwing. That 0 is then returned as the code.
                        long.TryParse(parameters[0], out statusCode);
                    }
                }
            }
            catch
            {
                throw;
            }
            return statusCode;
        }

        /// <summary>
        /// Gets the status message.
        /// </summary>
        /// <param name="responseErrorMessage">The error response.</param>
        /// <returns></returns>
        private ServiceStatus GetMarsStatusFromDALSALORResponse(string responseErrorMessage)
        {
            try
            {
                // Tries the generic error shape first, which has either an errors array or a
                // response.status block. JavaScriptSerializer throws on text that is not JSON,
                // such as a WebException message, and that sends control to the catch below.
                ErrorResponse errorResponse = serializer.Deserialize<ErrorResponse>(responseErrorMessage);
                // A redeem response reports its failure per item, so it is read in the redeem
                // shape below.
                if (responseErrorMessage.Contains("\"item_status\""))
                {
                    throw new FormatException("Redeem response shape");
                }
                // Every status built in this method carries the FAIL code and template. The
                // provider's own code and message go into DisplayMessage as "code|message", not
                // into StatusCode.
                var status = PopulateStatus(ErrorFields.FAIL, null, true);
                string formattedError = "";
                if (errorResponse.errors != null && errorResponse.errors.Length > 0)
                {
                    // Only the first entry of the errors array is reported. For example, errors
                    // [{code: 1001, message: "Not found"}] gives a DisplayMessage of "1001|Not
                    // found".
                    formattedError = errorResponse.errors[0].code.ToString() + "|" + errorResponse.errors[0].message;
                }
                else if (errorResponse.response?.status != null)
                {
                    // Used when the body has no errors array but response.status is present.
                    formattedError = errorResponse.response.status.code.ToString() + "|" + errorResponse.response.status.message;
                }
                else
                {
                    // A body that parses but has neither block keeps its whole text after an
                    // "Unknown Error|" prefix. GetStatusCodeFromErrorMessage would read 0 from
                    // such a message.
                    formattedError = "Unknown Error|" + responseErrorMessage;
                }
                status.DisplayMessage = formattedError;
                return status;
            }
            catch (Exception)
            {
                // The body is not in the generic shape, so it is tried as a redeem
                // response. There the failure is reported as the string "false" in item_status or
                // status.
                try
                {
                    // Reached for redeem bodies flagged above and for any body the generic parse
                    // rejected.
                    RedeemPointsResponse errorResponse = serializer.Deserialize<RedeemPointsResponse>(responseErrorMessage);
                    var status = PopulateStatus(ErrorFields.FAIL, null, true);
                    string formattedError = "";
                    // When both report failure, the item-level status wins over the overall
                    // response status. Only the string value "false" counts as a failure here.
                    if (errorResponse.response?.responses?.points?.item_status != null && errorResponse.response.responses.points.item_status.success == "false")
                    {
                        formattedError = errorResponse.response.responses.points.item_status.code.ToString() + "|" + errorResponse.response.responses.points.item_status.message;
                    }
                    else if (errorResponse.response?.status != null && errorResponse.response.status.success == "false")
                    {
                        // The overall status is used when the item status is missing or does not
                        // report "false".
                        formattedError = errorResponse.response.status.code.ToString() + "|" + errorResponse.response.status.message;
                    }
                    else
                    {
                        formattedError = "Unknown Error|" + responseErrorMessage;
                    }
                    status.DisplayMessage = formattedError;
                    return status;
                }
                catch (Exception)
                {
                    // If neither shape parses, the raw text becomes DisplayMessage. This is how a
                    // plain WebException message ends up in the status.
                    var status = PopulateStatus(ErrorFields.FAIL, null, true);
                    status.DisplayMessage = responseErrorMessage;
                    return status;
                }
            }
        }
        /// <summary>
        /// Calling DALSALOR
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="action"></param>
        /// <param name="method"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        private string CallDALSALOR(string uri, string action, string method, string token, string json, string categoryCode)
        {
            // Sends one HTTP request for the named action and returns the raw response body. It
            // starts a new child event for the call, builds the request for the action, waits for
            // the response under the configured timeout, marks the event successful and logs the
            // body. HTTP error statuses come out of GetResponse as WebException and are rethrown
            // for the Invoke methods, which read the error body and mark the event failed.
            HttpWebRequest webRequest = null;
            string jsonResponse = string.Empty;
            string detailMessage = string.Empty;
            int timeOutInMilliSeconds = 30000;

            // The TimeOut setting is read in milliseconds on every call and replaces the 30000 ms
            // default when present. A non-numeric value makes Convert.ToInt32 throw before any
            // request is built.
            if (ConfigurationManager.AppSettings["TimeOut"] != null)
            {
                timeOutInMilliSeconds = Convert.ToInt32(ConfigurationManager.AppSettings["TimeOut"]);
            }

            try
            {
                // Must run first in the try block. It replaces providerEvent, which every log
                // entry here and the callers' error handling use.
                InitializeProviderEvent(marsEvent, action);
                // This request is used for the token, redeem and reverse calls. The GetCustomer
                // action below discards it and builds a new request with a query string.
                webRequest = (HttpWebRequest)WebRequest.Create(uri);
                webRequest.Method = method;

                if (action == "GenerateToken")
                {
                    // The token call posts the configured key and secret as a JSON body and sends
                    // no token header.
                    GenerateTokenRequest tokenRequest = new GenerateTokenRequest
                    {
                        key = ConfigurationManager.AppSettings["CapillaryTechAPIKey"],
                        secret = ConfigurationManager.AppSettings["CapillaryTechAPISecret"]
                    };
                    var requestString = JsonConvert.SerializeObject(tokenRequest);

                    // ContentLength is set from the UTF-8 byte count, not the string length, so
                    // the header matches what is written when the text holds non-ASCII characters.
                    var tokenrequestData = Encoding.UTF8.GetBytes(requestString);
                    webRequest.ContentType = "application/json";
                    webRequest.ContentLength = tokenrequestData.Length;

                    using (var stream = webRequest.GetRequestStream())
                    {
                        stream.Write(tokenrequestData, 0, tokenrequestData.Length);
                    }
                    // The log entry names only the action and endpoint. detailMessage is still
                    // empty at this point, so the body with the secret is not logged.
                    EventServiceHelper.MakeLogEntry("Sending " + action + " request to DALSALOR: ", providerEvent, AppDomain.CurrentDomain.FriendlyName, action + ": " + uri + detailMessage, Severity.Information);

                }
                if (action == "GetCustomer")
                {
                    // The json argument is the serialized GetCustomerRequest from the Invoke
                    // method. It is parsed back only to read its four fields, and a null field is
                    // sent as an empty value.
                    GetCustomerRequest custRequest = serializer.Deserialize<GetCustomerRequest>(json);
                    // ParseQueryString(string.Empty) yields an empty collection whose ToString
                    // joins its entries as URL-encoded key=value pairs separated by '&'. With
                    // identifierValue "A1 2", the URL becomes
                    // uri?identifierValue=A1+2&identifierName=externalId&source=INSTORE&embed=points.
                    NameValueCollection collection = HttpUtility.ParseQueryString(string.Empty);
                    collection["identifierValue"] = custRequest.identifierValue ?? "";
                    collection["identifierName"] = custRequest.identifierName ?? "";
                    collection["source"] = custRequest.source ?? "";
                    collection["embed"] = custRequest.embed ?? "";
                    string requestUrl = string.Format("{0}?{1}", uri, collection);

                    // The new request keeps HttpWebRequest's default GET method, because Method
                    // was set only on the request built earlier. No body is written for this
                    // action.
                    webRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
                    webRequest.Accept = "application/json";
                    webRequest.ContentType = "application/json";
                    // The access token from the GenerateToken call goes in this header for every
                    // business call.
                    webRequest.Headers.Add("X-CAP-API-OAUTH-TOKEN", token);

                    EventServiceHelper.MakeLogEntry("Sending " + action + " request to DALSALOR: ", providerEvent, AppDomain.CurrentDomain.FriendlyName, action + ": " + requestUrl, Severity.Information);
                }
                if (action == "IsRedeemable")
                {
                    GetCustomerRequest custRequest = serializer.Deserialize<GetCustomerRequest>(json);
                    NameValueCollection collection = HttpUtility.ParseQueryString(string.Empty);
                    collection["external_id"] = "Value";
                    collection["points"] = "Value";
                    collection["skip_validation"] = "Value";

                    string requestUrl = string.Format("{0}?{1}", uri, collection);

                    webRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
                    webRequest.Accept = "application/json";
                    webRequest.ContentType = "application/json";
                    webRequest.Headers.Add("X-CAP-API-OAUTH-TOKEN", token);
                    webRequest.Headers.Add("X-CAP-CLIENT-SIGNATURE", "Obvifen");

                    EventServiceHelper.MakeLogEntry("Sending " + action + " request to DALSALOR: ", providerEvent, AppDomain.CurrentDomain.FriendlyName, action + ": " + requestUrl, Severity.Information);
                }
                // Redeem posts the JsonConvert-serialized RedeemPointsRequest as its body, with
                // the token header.
                if (action == "RedeemPoints")
                {
                    webRequest.ContentType = "application/json";
                    webRequest.Accept = "application/json";
                    webRequest.Headers.Add("X-CAP-API-OAUTH-TOKEN", token);
                    // categoryCode and the full request JSON are appended only to the log detail.
                    // Neither is sent as a header or query value.
                    detailMessage = detailMessage + " | Program-Code: " + categoryCode + " | " + json;
                    byte[] resultData = Encoding.UTF8.GetBytes(json);
                    webRequest.ContentLength = resultData.Length;

                    using (var stream = webRequest.GetRequestStream())
                    {
                        stream.Write(resultData, 0, resultData.Length);
                    }

                    EventServiceHelper.MakeLogEntry("Sending " + action + " request to DALSALOR: ", providerEvent, AppDomain.CurrentDomain.FriendlyName, action + ": " + uri + detailMessage, Severity.Information);
                }
                // The reverse call is built the same way as redeem, with the serialized
                // ReverseRedeemRequest as its body.
                if (action == "ReverseRedeem")
                {
                    webRequest.ContentType = "application/json";
                    webRequest.Accept = "application/json";
                    webRequest.Headers.Add("X-CAP-API-OAUTH-TOKEN", token);
                    detailMessage = detailMessage + " | Program-Code: " + categoryCode + " | " + json;
                    byte[] resultData = Encoding.UTF8.GetBytes(json);
                    webRequest.ContentLength = resultData.Length;

                    using (var stream = webRequest.GetRequestStream())
                    {
                        stream.Write(resultData, 0, resultData.Length);
                    }

                    EventServiceHelper.MakeLogEntry("Sending " + action + " request to DALSALOR: ", providerEvent, AppDomain.CurrentDomain.FriendlyName, action + ": " + uri + detailMessage, Severity.Information);
                }

                // The start time is reset here, so the event's duration covers the request and
                // response rather than the body preparation above.
                providerEvent.StartDateTime = DateTime.Now;
                // The timeout governs GetResponse below. A timeout there raises WebException with
                // status Timeout, which the Invoke methods map to ErrorFields.TIMEOUT.
                webRequest.Timeout = timeOutInMilliSeconds;
                // GetResponse throws WebException for non-success HTTP statuses, so only bodies of
                // successful responses are read here.
                using (var httpWebResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    // The whole body is read as text and returned unparsed. Each Invoke method
                    // then checks it for error markers before deserializing it.
                    jsonResponse = new StreamReader(httpWebResponse.GetResponseStream()).ReadToEnd();
                }
                // The event is saved as successful as soon as a body arrives. An error reported
                // inside a successful HTTP body is logged later by the Invoke method, but this
                // mode stays Success.
                UpdateProviderEvent(Mode.Success);
                // The token body is not written to the log, only a fixed note, so the access token
                // stays out of the log entries.
                if (action == "GenerateToken")
                {
                    EventServiceHelper.MakeLogEntry("Received " + action + " Response from DALSALOR", providerEvent, AppDomain.CurrentDomain.FriendlyName, "Token received.", Severity.Information);
                }
                else
                {
                    EventServiceHelper.MakeLogEntry("Received " + action + " Response from DALSALOR", providerEvent, AppDomain.CurrentDomain.FriendlyName, jsonResponse, Severity.Information);
                }
            }
            catch (WebException)
            {
                // Rethrown unchanged so the Invoke method can inspect its Status and Response.
                // When it does, providerEvent is still the event for this call.
                throw;
            }
            catch (TimeoutException timeoutException)
            {
                // This branch logs the exception and swallows it, so the method returns whatever
                // jsonResponse holds at that point.
                EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, AppDomain.CurrentDomain.FriendlyName, "Timeout: || " + timeoutException.Message, Severity.Error);
            }
            catch (Exception ex)
            {
                jsonResponse = ex.Message;
                throw;
            }
            finally
            {
                webRequest = null;
            }

            return jsonResponse;
        }

        /// <summary>
        /// Used to split off the RewardID and/or the ProfileID into seperate strings.
        /// </summary>
        /// <param name="strSource"></param>
        /// <param name="strOption"></param>
        /// <returns></returns>
        private string RewardIDOrProfileId(string strSource, string strOption)
        {
            // Splits a "first:second" value. Asking for "RewardID" returns the part before the
            // first ':', and any other option returns the part after it. For "R7:P9" that is "R7"
            // or "P9". For "a:b:c" only "a" or "b" can be returned, and a value without ':' comes
            // back whole. A null source throws NullReferenceException.
            string strReturnValue;
            if (strSource.Contains(":"))
            {
                string[] parseString = strSource.Split(':');
                if (strOption == "RewardID")
                {
                    strReturnValue = parseString[0];
                }
                else
                {
                    strReturnValue = parseString[1];
                }
            }
            else
            {
                strReturnValue = strSource;
            }
            return strReturnValue;
        }

        /// <summary>
        /// Get ProgramCode based on Client ID
        /// </summary>
        /// <param name="clientIdentifier"></param>
        /// <returns></returns>
        private string GetProgramCode(string clientIdentifier)
        {
            // Maps a client identifier to the program code that is passed to CallDALSALOR as
            // categoryCode. The two listed identifiers give RTL_PNT, and every other value,
            // including null, gives RTL_TVL. The comparison is exact and case-sensitive.
            var programCode = string.Empty;
            if (clientIdentifier == "UPSCONSPTS" || clientIdentifier == "UPSBUSPTS")
            {
                programCode = "RTL_PNT";                
            }
            else
            {
                programCode = "RTL_TVL";                
            }
            return programCode;
        }

        private string getAccountParmValue(Collection<AccountParm> parms, string parmName)
        {
            string value = string.Empty;

            // Parameter names are matched case-insensitively by upper-casing both sides, and
            // entries with a null name are skipped. parms itself and parmName must not be null.
            IEnumerable<AccountParm> parmsWithType = parms.Where(ap => ap.parmName != null && ap.parmName.ToUpper() == parmName.ToUpper());
            if (parmsWithType.Count() > 0)
            {
                // With duplicate names the first match in collection order wins. No match returns
                // an empty string, so a caller cannot tell a missing parameter from an empty one.
                value = parmsWithType.ElementAt(0).parmValue;
            }
            return value;
        }

        #region AccountInfo

        public AccountInfoSearchResult AccountInfo(ImplementationDataObject data)
        {

            // Public entry for the account lookup. It unpacks the identity, application data and
            // parent event and delegates to the private overload. If MethodData is not a
            // ParticipantIdentity, the 'as' cast gives null and validation reports a missing
            // accountIdentifier.
            AccountInfoSearchResult response = null;
            try
            {
                response = AccountInfo(data.MethodData as ParticipantIdentity, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                // response is still null here, because the assignment above did not complete, so a
                // new result is created.
                if (response == null)
                {
                    response = new AccountInfoSearchResult();
                }
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                statusParameters.Add("ExternalServiceCallName", "DALSALOR");
                // The ErrorCode value is the numeric head of ErrorFields.PROCESS_FAILURE itself.
                // PopulateStatus substitutes it and the other two values wherever their names
                // appear in that template's detail text.
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }
            return response;
        }

        private AccountInfoSearchResult AccountInfo(ParticipantIdentity participantIdentity, ApplicationData appData, IEvent iEvent)
        {
            AccountInfoSearchResult response = null;
            try
            {
                bool requestValid = true;
                // Set before validation so that the validation log entry and the HTTP child events
                // both hang off the caller's event.
                marsEvent = iEvent;
                // Validation returns a result that carries the error messages. When the request is
                // valid, that object is replaced by the lookup result.
                response = ValidateAccountInfoRequest(participantIdentity, appData, out requestValid);

                if (requestValid)
                {
                    // The identifier is passed separately as accountNumber. It becomes both the
                    // provider's identifierValue and the result's accountIdentifier.
                    response = ProcessAccountInfoResponse(participantIdentity, appData, participantIdentity.accountIdentifier);
                }
                else
                {
                    // Only the first validation message is logged, though the returned status
                    // lists all of them.
                    EventServiceHelper.MakeLogEntry("Validation Failed", marsEvent, AppDomain.CurrentDomain.FriendlyName, response.status.DetailedMessage[0], Severity.Information);
                }

            }
            catch
            {
                throw;
            }

            return response;

        }

        private AccountInfoSearchResult ValidateAccountInfoRequest(ParticipantIdentity request, ApplicationData appData, out bool isValid)
        {
            isValid = true;
            var response = new AccountInfoSearchResult();
            try
            {
                response.status.DetailedMessage = new Collection<string>();
                // Each check appends to DetailedMessage and carries on, so a request missing both
                // fields reports both messages. A null request and an empty identifier give the
                // same message.
                if (request == null || string.IsNullOrEmpty(request.accountIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName accountIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }
                // appData is read through '?.', so a null appData counts as a missing
                // ClientIdentifier instead of throwing.
                if (string.IsNullOrEmpty(appData?.ClientIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName ClientIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }
            }
            catch
            {
                throw;
            }
            return response;
        }

        private GetCustomerResponse InvokeDALSALORAccountInfo(ParticipantIdentity participantIdentity, string clientIdentifier, string accountNumber, out ServiceStatus serviceCallStatus)
        {
            GenerateTokenResponse tokenResponse = null;
            GetCustomerResponse response = null;
             
            serviceCallStatus = new ServiceStatus();
            string action = string.Empty;
            string jsonResponse = string.Empty;

            try
            {
                // Each Invoke method requests a new token before its business call. No token is
                // kept between operations.
                action = "GenerateToken";

                uri = ConfigurationManager.AppSettings["GenerateTokenEndPoint"];

                // The token call passes an empty token, body and category, because CallDALSALOR
                // builds that body from configuration.
                jsonResponse = CallDALSALOR(uri, action, "POST", "", "", "");

                // tokenResponse.data.accessToken is read next. A token body without data throws
                // NullReferenceException, which the general catch turns into SUBSYTEM_EXCEPTION.
                tokenResponse = serializer.Deserialize<GenerateTokenResponse>(jsonResponse);

                action = "GetCustomer";
                uri = ConfigurationManager.AppSettings["GetCustomerEndpoint"];

                // These four values become the query parameters of the GET call. The demographics
                // and point balance lookups send the same fixed values.
                GetCustomerRequest custRequest = new GetCustomerRequest {
                    identifierValue = accountNumber,
                    identifierName = "externalId",
                    source = "INSTORE",
                    embed = "points"
                    };
                var custRequestString = serializer.Serialize(custRequest);
                // The request object is serialized here only to be parsed back inside CallDALSALOR
                // into query parameters.
                jsonResponse = CallDALSALOR(uri, action, "GET", tokenResponse.data.accessToken, custRequestString, "");


                // Errors are detected by substring. The body must contain both the opening of an
                // errors array and a "code": key. Any other body is treated as a customer record.
                if (jsonResponse.Contains("\"errors\":[") && jsonResponse.Contains("\"code\":"))
                {
                    serviceCallStatus = GetMarsStatusFromDALSALORResponse(jsonResponse);

                    EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, jsonResponse, Severity.Error);

                    response = null;
                }
                else
                {
                    // Success is set before any field is inspected. ProcessAccountInfoResponse
                    // then builds the participant from whatever the deserializer filled.
                    response = serializer.Deserialize<GetCustomerResponse>(jsonResponse);
                    serviceCallStatus = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<string, string>(), true);
                }

            }
            catch (WebException webException)
            {
                // providerEvent is the child event of whichever call failed, token or lookup,
                // because CallDALSALOR created it before sending. It is saved here with
                // Mode.Error.
                UpdateProviderEvent(Mode.Error);
                // Timeouts are split from other failures. For a timeout no body is read and the
                // status is the fixed TIMEOUT template.
                if (webException != null && webException.Status == WebExceptionStatus.Timeout)
                {
                    serviceCallStatus = PopulateStatus(ErrorFields.TIMEOUT, new Dictionary<string, string>(), true);

                    EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, webException.Message, Severity.Error);
                }
                else
                {
                    // For other HTTP failures, the provider's error body is read from the
                    // exception's response. When the body is empty, or a connection failure left
                    // no response, the exception message is parsed instead.
                    using (var errorResponse = webException.Response)
                    {
                        using (var httpResponse = (HttpWebResponse)errorResponse)
                        {
                            // Stream.Null is read when the exception carries no Response, so
                            // reading yields an empty string instead of throwing.
                            using (var stream = errorResponse?.GetResponseStream() ?? Stream.Null)
                            {
                                using (var streamRead = new StreamReader(stream))
                                {
                                    jsonResponse = streamRead.ReadToEnd();
                                }
                            }
                        }
                    }

                    // An empty body falls back to the exception message. That message is not JSON,
                    // so GetMarsStatusFromDALSALORResponse returns it as DisplayMessage under the
                    // FAIL code.
                    if (string.IsNullOrEmpty(jsonResponse))
                    {
                        serviceCallStatus = GetMarsStatusFromDALSALORResponse(webException.Message);
                        EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, webException.Message, Severity.Error);
                    }
                    else
                    {
                        serviceCallStatus = GetMarsStatusFromDALSALORResponse(jsonResponse);

                        EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, jsonResponse, Severity.Error);
                    }

                }

            }
            catch (Exception exception)
            {
                UpdateProviderEvent(Mode.Error);
                // Any other failure, such as a malformed body or a missing token, becomes
                // SUBSYTEM_EXCEPTION, and the method returns null.
                serviceCallStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<string, string>(), true);
                EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, exception, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
            }
            // The returned record is non-null only on the success path, so callers read
            // serviceCallStatus first.
            return response;
        }


        private AccountInfoSearchResult ProcessAccountInfoResponse(ParticipantIdentity participantIdentity, ApplicationData appData, string accountNumber)
        {
            ServiceStatus serviceCallStatus = null;
            GetCustomerResponse response = null;
            var result = new AccountInfoSearchResult();

            try
            {
                // The Invoke method assigns serviceCallStatus on success and in every catch, so it
                // holds a status when it is read next.
                response = InvokeDALSALORAccountInfo(participantIdentity, appData.ClientIdentifier, accountNumber, out serviceCallStatus);

                // Success is judged by numeric codes only: the lookup's StatusCode against the
                // leading number of ErrorFields.SUCCESS.
                if (serviceCallStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    // If a success status comes with no record, result keeps its constructed
                    // status and gets no participant.
                    if (response != null)
                    {
                        // Each nested object is created before it is filled, because the result is
                        // populated field by field.
                        result.participant = new Participant();
                        result.participant.participantIdentity = new ParticipantIdentity();
                        result.participant.pointBalance = new ParticipantPointBalance();
                        result.participant.participantConfigurations = new ParticipantConfigurations();

                        // accountIdentifier echoes the caller's value rather than anything the
                        // provider returned.
                        result.participant.participantIdentity.accountIdentifier = accountNumber;
                        if (response.pointsSummary != null)
                        {
                            // The balance is stored as text via ToString of loyaltyPoints, and the
                            // conversion ratio is copied as provided. Both stay unset when
                            // pointsSummary is missing.
                            result.participant.pointBalance.pointBalance = response.pointsSummary.loyaltyPoints.ToString();
                            result.participant.pointBalance.pointConversionRate = response.pointsSummary.programPointsToCurrencyRatio;
                        }
                        // These configuration flags have fixed values for every account found.
                        // Nothing in the provider response changes them.
                        result.participant.participantConfigurations.anonymousParticipant = false;
                        result.participant.participantConfigurations.allowLogin = true;
                        result.participant.participantConfigurations.allowRedemption = true;
                        result.participant.participantConfigurations.accountSuspended = false;

                        result.participant.contactInformation = new Obvifen.MMS.Entities.Participant.IndividualInformation();
                        result.participant.contactInformation.contactInformation = new Obvifen.MMS.Entities.Participant.ParticipantDemographics();
                        result.participant.contactInformation.contactInformation.contactName = new Obvifen.MMS.Entities.Participant.ContactName();
                        // First and last name come from the first profile only. A profile with a
                        // null name yields null here, whereas ProcessDemographicsResponse
                        // substitutes an empty string.
                        result.participant.contactInformation.contactInformation.contactName.firstName = response.profiles?.FirstOrDefault()?.firstName;
                        result.participant.contactInformation.contactInformation.contactName.lastName = response.profiles?.FirstOrDefault()?.lastName;

                        // One address is built from the extended fields, with sub_area as the
                        // first address line and each missing part as an empty string. Without
                        // extendedFields the addresses collection stays unset.
                        if (response.extendedFields != null)
                        {
                            result.participant.contactInformation.contactInformation.addresses = new Collection<Obvifen.MMS.Entities.Participant.Address>();
                            Obvifen.MMS.Entities.Participant.Address address = new Obvifen.MMS.Entities.Participant.Address();
                            address.addressLine1 = response.extendedFields.sub_area ?? string.Empty;
                            address.city = response.extendedFields.city ?? string.Empty;
                            address.postalCode = response.extendedFields.zip ?? string.Empty;
                            address.stateProvince = response.extendedFields.state ?? string.Empty;
                            result.participant.contactInformation.contactInformation.addresses.Add(address);
                        }

                        // Contact identifiers are read from the first profile only, even when the
                        // response holds several profiles.
                        if (response.profiles != null && response.profiles.Length > 0)
                        {
                            GetCustomerResponse.Profile profile = response.profiles.FirstOrDefault();

                            if (profile?.identifiers != null)
                            {
                                // The collection is created whenever identifiers exist, so it
                                // stays empty when none of them is a non-empty mobile number.
                                result.participant.contactInformation.contactInformation.contactNumbers = new Collection<Obvifen.MMS.Entities.Participant.ContactNumber>();
                                foreach (GetCustomerResponse.Identifier identifier in profile.identifiers)
                                {
                                    // Every non-empty mobile identifier is added as its own
                                    // contact number, in response order. Identifiers of other
                                    // types are ignored.
                                    if (identifier.type == "mobile" && !string.IsNullOrEmpty(identifier.value))
                                    {
                                        Obvifen.MMS.Entities.Participant.ContactNumber contactNumber = new Obvifen.MMS.Entities.Participant.ContactNumber();
                                        contactNumber.phoneNumber = identifier.value;
                                        result.participant.contactInformation.contactInformation.contactNumbers.Add(contactNumber);
                                    }
                                    else if (identifier.type == "email" && !string.IsNullOrEmpty(identifier.value))
                                    {
                                        // There is a single email field, so when several email
                                        // identifiers appear, the last one in the list is kept.
                                        result.participant.contactInformation.contactInformation.emailAddress = identifier.value;
                                    }
                                }
                            }
                        }

                        result.participant.participantIdentity.accountParms = new Collection<AccountParm>();
                        // The provider transaction id is returned as an account parameter named
                        // providerTransactionId, with an empty group name.
                        result.participant.participantIdentity.accountParms.Add(new AccountParm() { parmGroupName = "", parmName = "providerTransactionId", parmValue = correlationID });
                        result.status = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<string, string>(), true);

                    }
                }
                else
                {
                    // On failure, the status from the Invoke method is passed straight through,
                    // with no participant.
                    result.status = serviceCallStatus;
                }

                return result;
            }
            catch
            {
                throw;
            }

        }

        #endregion

        #region CancelPoints

        public CancelPointsSearchResult CancelPoints(ImplementationDataObject data)
        {

            // Public entry for cancel. An exception from any step, including request building,
            // ends here as a PROCESS_FAILURE status logged against marsEvent.
            CancelPointsSearchResult response = null;
            try
            {
                response = CancelPoints(data.MethodData as CancelPointsSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                response = new CancelPointsSearchResult();
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                statusParameters.Add("ExternalServiceCallName", "DALSALOR");
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }

            return response;
        }

        public CancelPointsSearchResult CancelPoints(CancelPointsSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            CancelPointsSearchResult response = null;
            try
            {
                // Assigned first so that the validation log and the reverse call's events use this
                // request's parent event.
                marsEvent = iEvent;
                bool requestValid = true;

                // Validate the request
                response = ValidateCancelPointsRequest(searchOptions, appData, out requestValid);
                if (requestValid)
                {
                    // Built only after validation passes, because BuildCancelRequest reads
                    // cancelInformation.pointAmount without a null check.
                    ReverseRedeemRequest cancelRequest = BuildCancelRequest(searchOptions);

                    // Process the cancel request
                    response = ProcessCancelPointsResponse(searchOptions.participantIdentity.accountIdentifier, appData.ClientIdentifier, cancelRequest);
                }
                else
                {
                    // When validation fails, the validation result itself is returned, with Error
                    // as StatusMessage and every message in DetailedMessage.
                    EventServiceHelper.MakeLogEntry("Validation Failed", marsEvent, AppDomain.CurrentDomain.FriendlyName, response.status.DetailedMessage[0], Severity.Information);
                }

            }
            catch
            {
                throw;
            }
            return response;
        }


        private CancelPointsSearchResult ValidateCancelPointsRequest(CancelPointsSearchOptions searchOptions, ApplicationData appData, out bool isValid)
        {
            CancelPointsSearchResult response = new CancelPointsSearchResult();
            isValid = true;
            try
            {
                // Unlike the account-info validator, this one creates the status object itself
                // before adding messages.
                response.status = new ServiceStatus();
                response.status.DetailedMessage = new Collection<string>();

                // A missing searchOptions stops validation at once, because every later check
                // reads through it.
                if (searchOptions == null)
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("SearchOptions is required");
                    response.status.StatusMessage = "Error";
                    return response;
                }

                // ProgramIdentifier is required here in addition to ClientIdentifier.
                if (string.IsNullOrEmpty(appData?.ClientIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName ClientIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }

                if (string.IsNullOrEmpty(appData?.ProgramIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName ProgramIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }


                // Verify member id
                if (string.IsNullOrEmpty(searchOptions.participantIdentity?.accountIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName accountIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }

                // Verify point amount
                if (searchOptions.cancelDetails?.cancelInformation?.pointAmount == null ||
                    searchOptions.cancelDetails.cancelInformation.pointAmount <= 0)
                {
                    // A missing amount and a zero or negative amount give the same message. For
                    // example, 0 or -5 is rejected and 1 is accepted.
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName pointAmount is missing or invalid");
                    response.status.StatusMessage = "Error";
                }

                // Verify transaction reference code
                if (string.IsNullOrEmpty(searchOptions.cancelDetails?.cancelInformation?.originalTransactionReferenceCode))
                {
                    // The original reference code is required because BuildCancelRequest sends it
                    // as redemptionId.
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName originalTransactionReferenceCode is missing");
                    response.status.StatusMessage = "Error";
                }


            }
            catch
            {
                throw;
            }

            return response;
        }


        private ReverseRedeemRequest BuildCancelRequest(CancelPointsSearchOptions searchOptions)
        {
            ReverseRedeemRequest cancelRequest = new ReverseRedeemRequest();
            try
            {
                // The original reference code goes out as redemptionId and the amount as
                // pointsToBeReversed, with no conversion.
                cancelRequest.redemptionId = searchOptions.cancelDetails?.cancelInformation?.originalTransactionReferenceCode;
                cancelRequest.pointsToBeReversed = searchOptions.cancelDetails.cancelInformation.pointAmount;

                // The member is identified by type externalId, the same identifier name that the
                // customer lookup uses.
                cancelRequest.identifier = new ReverseRedeemRequest.Identifier
                {
                    type = "externalId",
                    value = searchOptions.participantIdentity?.accountIdentifier,
                };
            }
            catch
            {
                throw;
            }
            return cancelRequest;
        }

        private ReverseRedeemResponse InvokeDALSALORCancel(string accountNumber, string clientIdentifier, ReverseRedeemRequest cancelRequest, out ServiceStatus serviceCallStatus)
        {
            GenerateTokenResponse tokenResponse = null;
            ReverseRedeemResponse response = null;
            serviceCallStatus = new ServiceStatus();
            string action = string.Empty;
            string jsonResponse = string.Empty;

            try
            {
                // Generate Token
                action = "GenerateToken";

                uri = ConfigurationManager.AppSettings["GenerateTokenEndPoint"];

                // The token is fetched on every cancel and return, before the reverse call.
                jsonResponse = CallDALSALOR(uri, action, "POST", "", "", "");

                tokenResponse = serializer.Deserialize<GenerateTokenResponse>(jsonResponse);

                // Call Cancel/Reverse Redeem
                action = "ReverseRedeem";
                uri = ConfigurationManager.AppSettings["ReverseRedeemPointsEndpoint"];
                // The reverse call uses the same token-then-call order as the lookup. The program
                // code is passed to CallDALSALOR, which only logs it.
                jsonResponse = CallDALSALOR(uri, action, "POST", tokenResponse.data.accessToken, JsonConvert.SerializeObject(cancelRequest), GetProgramCode(clientIdentifier));

                // Besides an errors array, a body whose success value is the string "false",
                // written with or without a space after the colon, counts as a failure even though
                // the HTTP status was a success. Other spacing, such as a space before the colon,
                // is not matched.
                if ((jsonResponse.Contains("\"errors\":[") && jsonResponse.Contains("\"code\":")) ||
                    (jsonResponse.Contains("\"success\":\"false\"") || jsonResponse.Contains("\"success\": \"false\"")))
                {
                    serviceCallStatus = GetMarsStatusFromDALSALORResponse(jsonResponse);

                    EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, jsonResponse, Severity.Error);

                    response = null;
                }
                else
                {
                    // Only reversalId is used from the parsed reversal, by
                    // ProcessCancelPointsResponse.
                    response = serializer.Deserialize<ReverseRedeemResponse>(jsonResponse);
                    serviceCallStatus = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<string, string>(), true);
                }

            }
            catch (WebException webException)
            {
                // Marks the failed call's child event. For a token failure this is the token
                // event, since action and providerEvent still refer to that call.
                UpdateProviderEvent(Mode.Error);
                if (webException != null && webException.Status == WebExceptionStatus.Timeout)
                {
                    serviceCallStatus = PopulateStatus(ErrorFields.TIMEOUT, new Dictionary<string, string>(), true);

                    EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, webException.Message, Severity.Error);
                }
                else
                {
                    // Unlike the lookup methods, this one falls back to the exception message
                    // inside the using block and then always parses the resulting text with
                    // GetMarsStatusFromDALSALORResponse.
                    using (var errorResponse = webException.Response)
                    {
                        using (var httpResponse = (HttpWebResponse)errorResponse)
                        {
                            using (var stream = errorResponse?.GetResponseStream() ?? Stream.Null)
                            {
                                using (var streamRead = new StreamReader(stream))
                                {
                                    jsonResponse = streamRead.ReadToEnd();
                                }
                            }
                        }
                        if (string.IsNullOrEmpty(jsonResponse))
                        {
                            jsonResponse = webException.Message;
                        }

                    }

                    serviceCallStatus = GetMarsStatusFromDALSALORResponse(jsonResponse);

                    // The log holds the error body, or the exception message when the body was
                    // empty.
                    EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, jsonResponse, Severity.Error);
                }
            }
            catch (Exception exception)
            {
                // Non-HTTP failures, such as a token body without data, end here as
                // SUBSYTEM_EXCEPTION with a null return.
                UpdateProviderEvent(Mode.Error);
                serviceCallStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<string, string>(), true);
                EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, exception, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
            }
            return response;
        }

        private CancelPointsSearchResult ProcessCancelPointsResponse(string accountIdentifier, string clientIdentifier, ReverseRedeemRequest cancelRequest)
        {
            ServiceStatus serviceCallStatus = null;
            ReverseRedeemResponse response = null;
            CancelPointsSearchResult result = new CancelPointsSearchResult();

            try
            {
                // The client identifier is used only to pick the program code for the reverse
                // call's log entry. The account already travels inside cancelRequest.
                response = InvokeDALSALORCancel(accountIdentifier, clientIdentifier, cancelRequest, out serviceCallStatus);

                // The same numeric comparison against the SUCCESS code as the other Process
                // methods.
                if (serviceCallStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    if (response != null)
                    {
                        result.transactionInformation = new TransactionInformation();
                        // The provider's reversalId becomes the transactionReferenceCode returned
                        // to the caller.
                        result.transactionInformation.transactionReferenceCode = response.reversalId;
                        result.transactionInformation.providerTransactionId = correlationID;

                        // On success, the SUCCESS status from the Invoke method is returned as it
                        // is.
                        result.status = serviceCallStatus;
                    }
                }
                else
                {
                    // On failure, the status carries the FAIL, TIMEOUT or SUBSYTEM_EXCEPTION
                    // template, with the provider's "code|message" in DisplayMessage where one was
                    // parsed.
                    result.status = serviceCallStatus;
                }

                return result;
            }
            catch
            {
                throw;
            }

        }

        #endregion

        #region Demographics

        public DemographicsSearchResult Demographics(ImplementationDataObject data)
        {

            DemographicsSearchResult response = null;
            try
            {
                // Public entry for demographics. If MethodData is not a ParticipantIdentity, the
                // 'as' cast gives null and validation returns at its first check.
                response = Demographics(data.MethodData as ParticipantIdentity, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                // Any exception thrown below becomes a PROCESS_FAILURE status here instead of
                // reaching the framework.
                response = new DemographicsSearchResult();
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                statusParameters.Add("ExternalServiceCallName", "DALSALOR");
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }
            return response;
        }

        private DemographicsSearchResult Demographics(ParticipantIdentity participantIdentity, ApplicationData appData, IEvent iEvent)
        {
            DemographicsSearchResult response = null;
            try
            {
                bool requestValid = true;
                // Assigned before validation so that the log entries and child events attach to
                // this request's event.
                marsEvent = iEvent;
                response = ValidateDemographicsRequest(participantIdentity, appData, out requestValid);
                if (requestValid)
                {
                    // Runs the same customer lookup as account info, but the result is filled only
                    // with names, address and contact data.
                    response = ProcessDemographicsResponse(participantIdentity, appData, participantIdentity.accountIdentifier);
                }
                else
                {
                    EventServiceHelper.MakeLogEntry("Validation Failed", marsEvent, AppDomain.CurrentDomain.FriendlyName, response.status.DetailedMessage[0], Severity.Information);
                }

            }
            catch
            {
                throw;
            }

            return response;

        }

        private DemographicsSearchResult ValidateDemographicsRequest(ParticipantIdentity request, ApplicationData appData, out bool isValid)
        {
            isValid = true;
            var response = new DemographicsSearchResult();
            try
            {
                response.status = new ServiceStatus();
                response.status.DetailedMessage = new Collection<string>();

                // A null identity returns at once with a single message. The account info
                // validator instead reports that case as a missing accountIdentifier.
                if (request == null)
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("request is required");
                    response.status.StatusMessage = "Error";
                    return response;
                }
                if (string.IsNullOrEmpty(appData?.ClientIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName ClientIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }

                // ProgramIdentifier is required for demographics. The account info and point
                // balance validators do not check it.
                if (string.IsNullOrEmpty(appData?.ProgramIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName ProgramIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }
                if (string.IsNullOrEmpty(request?.accountIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName accountIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }
            }
            catch
            {
                throw;
            }
            return response;
        }

        private GetCustomerResponse InvokeDALSALORDemographics(ParticipantIdentity participantIdentity, string clientIdentifier, string accountNumber, out ServiceStatus serviceCallStatus)
        {
            GenerateTokenResponse tokenResponse = null;
            GetCustomerResponse response = null;
            serviceCallStatus = new ServiceStatus();
            string action = string.Empty;
            string jsonResponse = string.Empty;

            try
            {
                // Generate Token
                action = "GenerateToken";

                uri = ConfigurationManager.AppSettings["GenerateTokenEndPoint"];

                // Same token-then-GetCustomer sequence as InvokeDALSALORAccountInfo, with the same
                // query values and the same error handling.
                jsonResponse = CallDALSALOR(uri, action, "POST", "", "", "");

                tokenResponse = serializer.Deserialize<GenerateTokenResponse>(jsonResponse);

                // Get Demographics part
                action = "GetCustomer";
                uri = ConfigurationManager.AppSettings["GetCustomerEndpoint"];

                // Customer request
                GetCustomerRequest custRequest = new GetCustomerRequest
                {
                    identifierValue = accountNumber,
                    identifierName = "externalId",
                    source = "INSTORE",
                    embed = "points"

                };
                var custRequestString = serializer.Serialize(custRequest);
                // The access token from the token response authorizes the lookup. A token body
                // without data throws and lands in the general catch.
                jsonResponse = CallDALSALOR(uri, action, "GET", tokenResponse.data.accessToken, custRequestString, "");

                // The same substring test for an errors array with a code as the other lookups.
                if (jsonResponse.Contains("\"errors\":[") && jsonResponse.Contains("\"code\":"))
                {
                    serviceCallStatus = GetMarsStatusFromDALSALORResponse(jsonResponse);
                    EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, jsonResponse, Severity.Error);
                    response = null;
                }
                else
                {
                    // A parsed record with SUCCESS is returned. ProcessDemographicsResponse
                    // decides what to copy from it.
                    response = serializer.Deserialize<GetCustomerResponse>(jsonResponse);
                    serviceCallStatus = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<string, string>(), true);
                }
            }
            catch (WebException webException)
            {
                // The child event of the failing call is saved with Mode.Error before the status
                // is chosen.
                UpdateProviderEvent(Mode.Error);
                if (webException != null && webException.Status == WebExceptionStatus.Timeout)
                {
                    serviceCallStatus = PopulateStatus(ErrorFields.TIMEOUT, new Dictionary<string, string>(), true);
                    EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, webException.Message, Severity.Error);

                }
                else
                {
                    // Reads the provider's error body. When the exception has no Response,
                    // Stream.Null gives an empty string.
                    using (var errorResponse = webException.Response)
                    {
                        using (var httpResponse = (HttpWebResponse)errorResponse)
                        {
                            using (var stream = errorResponse?.GetResponseStream() ?? Stream.Null)
                            {
                                using (var streamRead = new StreamReader(stream))
                                {
                                    jsonResponse = streamRead.ReadToEnd();
                                }
                            }
                        }
                    }
                    // An empty error body is replaced by the exception message, which is kept raw
                    // as DisplayMessage.
                    if (string.IsNullOrEmpty(jsonResponse))
                    {
                        serviceCallStatus = GetMarsStatusFromDALSALORResponse(webException.Message);
                        EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, webException.Message, Severity.Error);
                    }
                    else
                    {
                        serviceCallStatus = GetMarsStatusFromDALSALORResponse(jsonResponse);
                        EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, jsonResponse, Severity.Error);
                    }

                }

            }
            catch (Exception exception)
            {

                // Other exceptions give SUBSYTEM_EXCEPTION, and the method returns null.
                UpdateProviderEvent(Mode.Error);
                serviceCallStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<string, string>(), true);
                EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, exception, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
            }
            return response;
        }

        private DemographicsSearchResult ProcessDemographicsResponse(ParticipantIdentity participantIdentity, ApplicationData appData, string accountNumber)
        {
            ServiceStatus serviceCallStatus = null;
            GetCustomerResponse response = null;
            var result = new DemographicsSearchResult();
            try
            {
                // The lookup's status decides the branch below. The record itself is null on every
                // failure.
                response = InvokeDALSALORDemographics(participantIdentity, appData.ClientIdentifier, accountNumber, out serviceCallStatus);

                // Success means the numeric StatusCode equals the leading number of
                // ErrorFields.SUCCESS.
                if (serviceCallStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    if (response != null)
                    {
                        result.participant = new Participant();
                        result.participant.participantIdentity = new ParticipantIdentity();
                        // The point balance object is created empty, because demographics does not
                        // copy pointsSummary.
                        result.participant.pointBalance = new ParticipantPointBalance();
                        result.participant.participantConfigurations = new ParticipantConfigurations();

                        result.participant.contactInformation = new Obvifen.MMS.Entities.Participant.IndividualInformation();
                        result.participant.contactInformation.contactInformation = new Obvifen.MMS.Entities.Participant.ParticipantDemographics();
                        result.participant.contactInformation.contactInformation.contactName = new Obvifen.MMS.Entities.Participant.ContactName();

                        if (response.profiles != null && response.profiles.Length > 0)
                        {
                            // Names come from the first profile, with null names turned into empty
                            // strings. With no profiles they stay unset.
                            result.participant.contactInformation.contactInformation.contactName.firstName = response.profiles.FirstOrDefault().firstName ?? string.Empty;
                            result.participant.contactInformation.contactInformation.contactName.lastName = response.profiles.FirstOrDefault().lastName ?? string.Empty;
                        }

                        // Same address mapping as account info: one address, with missing parts as
                        // empty strings.
                        if (response.extendedFields != null)
                        {
                            result.participant.contactInformation.contactInformation.addresses = new Collection<Obvifen.MMS.Entities.Participant.Address>();
                            Obvifen.MMS.Entities.Participant.Address address = new Obvifen.MMS.Entities.Participant.Address();
                            address.addressLine1 = response.extendedFields.sub_area ?? string.Empty;
                            address.city = response.extendedFields.city ?? string.Empty;
                            address.postalCode = response.extendedFields.zip ?? string.Empty;
                            address.stateProvince = response.extendedFields.state ?? string.Empty;
                            result.participant.contactInformation.contactInformation.addresses.Add(address);
                        }
                        if (response.profiles != null && response.profiles.Length > 0)
                        {
                            // Phone numbers and email come from the first profile's identifiers
                            // only.
                            GetCustomerResponse.Profile profile = response.profiles.FirstOrDefault();

                            if (profile?.identifiers != null)
                            {
                                result.participant.contactInformation.contactInformation.contactNumbers = new Collection<Obvifen.MMS.Entities.Participant.ContactNumber>();
                                foreach (GetCustomerResponse.Identifier identifier in profile.identifiers)
                                {
                                    // Each non-empty mobile identifier adds one contact number, in
                                    // response order.
                                    if (identifier.type == "mobile" && !string.IsNullOrEmpty(identifier.value))
                                    {
                                        Obvifen.MMS.Entities.Participant.ContactNumber contactNumber = new Obvifen.MMS.Entities.Participant.ContactNumber();
                                        contactNumber.phoneNumber = identifier.value;
                                        result.participant.contactInformation.contactInformation.contactNumbers.Add(contactNumber);
                                    }
                                    else if (identifier.type == "email" && !string.IsNullOrEmpty(identifier.value))
                                    {
                                        // With several email identifiers, the last one overwrites
                                        // the earlier ones.
                                        result.participant.contactInformation.contactInformation.emailAddress = identifier.value;
                                    }
                                }
                            }
                        }

                        // providerTransactionId is returned as the only account parameter.
                        result.participant.participantIdentity.accountParms = new Collection<AccountParm>();
                        result.participant.participantIdentity.accountParms.Add(new AccountParm() { parmGroupName = "", parmName = "providerTransactionId", parmValue = correlationID });
                        result.status = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<string, string>(), true);

                    }
                }

                else
                {
                    result.status = serviceCallStatus;
                }

                return result;
            }
            catch
            {
                throw;
            }

        }



        #endregion

        #region PointBalance

        public PointBalanceSearchResult PointBalance(ImplementationDataObject data)
        {

            PointBalanceSearchResult response = null;
            try
            {
                // Public entry for point balance. A non-ParticipantIdentity MethodData reaches
                // validation as null.
                response = PointBalance(data.MethodData as ParticipantIdentity, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                // Any exception from the steps below ends here as a PROCESS_FAILURE status.
                response = new PointBalanceSearchResult();
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                statusParameters.Add("ExternalServiceCallName", "DALSALOR");
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }
            return response;
        }

        private PointBalanceSearchResult PointBalance(ParticipantIdentity participantIdentity, ApplicationData appData, IEvent iEvent)
        {
            PointBalanceSearchResult response = null;
            try
            {
                bool requestValid = true;
                // Assigned before validation so that logging and the HTTP child events use this
                // request's event.
                marsEvent = iEvent;
                response = ValidatePointBalanceRequest(participantIdentity, appData, out requestValid);
                if (requestValid)
                {
                    // The account identifier is passed as accountNumber and used as the provider's
                    // identifierValue.
                    response = ProcessPointBalanceResponse(participantIdentity, appData, participantIdentity.accountIdentifier);
                }
                else
                {
                    EventServiceHelper.MakeLogEntry("Validation Failed", marsEvent, AppDomain.CurrentDomain.FriendlyName, response.status.DetailedMessage[0], Severity.Information);
                }

            }
            catch
            {
                throw;
            }

            return response;

        }

        private PointBalanceSearchResult ValidatePointBalanceRequest(ParticipantIdentity request, ApplicationData appData, out bool isValid)
        {
            isValid = true;
            var response = new PointBalanceSearchResult();
            try
            {
                response.status.DetailedMessage = new Collection<string>();
                // A null identity and an empty account identifier produce the same message.
                // Validation carries on to check ClientIdentifier as well.
                if (request == null || string.IsNullOrEmpty(request.accountIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName accountIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }
                if (string.IsNullOrEmpty(appData?.ClientIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName ClientIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }
            }
            catch
            {
                throw;
            }
            return response;
        }

        private GetCustomerResponse InvokeDALSALORPointBalance(ParticipantIdentity participantIdentity, string clientIdentifier, string accountNumber, out ServiceStatus serviceCallStatus)
        {
            GenerateTokenResponse tokenResponse = null;
            GetCustomerResponse response = null;
            serviceCallStatus = new ServiceStatus();
            string action = string.Empty;
            string jsonResponse = string.Empty;

            try
            {
                action = "GenerateToken";
                // Same token endpoint as every other operation; a new token is fetched for this
                // balance lookup.
                uri = ConfigurationManager.AppSettings["GenerateTokenEndPoint"];

                jsonResponse = CallDALSALOR(uri, action, "POST", "", "", "");

                tokenResponse = serializer.Deserialize<GenerateTokenResponse>(jsonResponse);


                action = "GetCustomer";
                uri = ConfigurationManager.AppSettings["GetCustomerEndpoint"];


                GetCustomerRequest custRequest = new GetCustomerRequest
                {
                    identifierValue = accountNumber,
                    identifierName = "externalId",
                    source = "INSTORE",
                    embed = "points"

                };
                var custRequestString = serializer.Serialize(custRequest);
                // Runs the same GetCustomer call as account info and demographics, with identical
                // query values.
                jsonResponse = CallDALSALOR(uri, action, "GET", tokenResponse.data.accessToken, custRequestString, "");

                // The same substring test decides between an error status and a parsed record.
                if (jsonResponse.Contains("\"errors\":[") && jsonResponse.Contains("\"code\":"))
                {
                    serviceCallStatus = GetMarsStatusFromDALSALORResponse(jsonResponse);

                    EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, jsonResponse, Severity.Error);

                    response = null;
                }
                else
                {
                    response = serializer.Deserialize<GetCustomerResponse>(jsonResponse);
                    serviceCallStatus = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<string, string>(), true);
                }

            }
            catch (WebException webException)
            {
                // The failing call's child event is saved with Mode.Error, whether the token call
                // or the lookup failed.
                UpdateProviderEvent(Mode.Error);
                if (webException != null && webException.Status == WebExceptionStatus.Timeout)
                {
                    serviceCallStatus = PopulateStatus(ErrorFields.TIMEOUT, new Dictionary<string, string>(), true);

                    EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, webException.Message, Severity.Error);
                }
                else
                {
                    using (var errorResponse = webException.Response)
                    {
                        using (var httpResponse = (HttpWebResponse)errorResponse)
                        {
                            using (var stream = errorResponse?.GetResponseStream() ?? Stream.Null)
                            {
                                using (var streamRead = new StreamReader(stream))
                                {
                                    jsonResponse = streamRead.ReadToEnd();
                                }
                            }
                        }

                    }
                    // An empty error body falls back to the exception message, which becomes the
                    // raw DisplayMessage.
                    if (string.IsNullOrEmpty(jsonResponse))
                    {
                        serviceCallStatus = GetMarsStatusFromDALSALORResponse(webException.Message);
                        EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, webException.Message, Severity.Error);
                    }
                    else
                    {
                        serviceCallStatus = GetMarsStatusFromDALSALORResponse(jsonResponse);

                        EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, jsonResponse, Severity.Error);
                    }
                }

            }
            catch (Exception exception)
            {
                // Other exceptions give SUBSYTEM_EXCEPTION and a null record.
                UpdateProviderEvent(Mode.Error);
                serviceCallStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<string, string>(), true);
                EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, exception, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
            }
            return response;
        }

        private PointBalanceSearchResult ProcessPointBalanceResponse(ParticipantIdentity participantIdentity, ApplicationData appData, string accountNumber)
        {
            ServiceStatus serviceCallStatus = null;
            GetCustomerResponse response = null;
            var result = new PointBalanceSearchResult();
            try
            {
                // The lookup returns a customer record on success and null on any failure.
                response = InvokeDALSALORPointBalance(participantIdentity, appData.ClientIdentifier, accountNumber, out serviceCallStatus);

                if (serviceCallStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    if (response != null)
                    {
                        // A record without pointsSummary returns the SUCCESS status with no
                        // participant, so callers check participant as well as the status.
                        if(response.pointsSummary != null)
                        {
                            result.participant = new Participant();
                            result.participant.participantIdentity = new ParticipantIdentity();
                            result.participant.pointBalance = new ParticipantPointBalance();
                            result.participant.participantConfigurations = new ParticipantConfigurations();

                            if (response.pointsSummary != null)
                            {
                                // The balance is stored as text via ToString of loyaltyPoints, and
                                // the conversion ratio is copied unchanged.
                                result.participant.pointBalance.pointBalance = response.pointsSummary.loyaltyPoints.ToString();
                                result.participant.pointBalance.pointConversionRate = response.pointsSummary.programPointsToCurrencyRatio;
                            }

                            // providerTransactionId is added as the only account parameter, with
                            // an empty group name.
                            result.participant.participantIdentity.accountParms = new Collection<AccountParm>();
                            result.participant.participantIdentity.accountParms.Add(new AccountParm() { parmGroupName = "", parmName = "providerTransactionId", parmValue = correlationID });
                            result.status = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<string, string>(), true);
                        }
                        else
                        {
                            // This branch reuses the SUCCESS status from the Invoke method, with
                            // no participant attached.
                            result.status = serviceCallStatus;
                        }
                    }
                }
                else
                {
                    // Failure statuses from the Invoke method pass through unchanged.
                    result.status = serviceCallStatus;
                }

                return result;
            }
            catch
            {
                throw;
            }

        }


        #endregion

        #region RedeemPoints

        public RedeemPointsSearchResult RedeemPoints(ImplementationDataObject data)
        {

            RedeemPointsSearchResult response = null;
            try
            {
                // Public entry for redeem. An exception from validation, request building or
                // response mapping becomes a PROCESS_FAILURE status here.
                response = RedeemPoints(data.MethodData as RedeemPointsSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                response = new RedeemPointsSearchResult();
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                statusParameters.Add("ExternalServiceCallName", "DALSALOR");
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }

            return response;
        }

        public RedeemPointsSearchResult RedeemPoints(RedeemPointsSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            RedeemPointsSearchResult response = null;
            try
            {
                bool requestValid = true;
                // Assigned first so that the validation log and the redeem call's events hang off
                // this request's event.
                marsEvent = iEvent;

                // Validate the request
                response = ValidateRedeemPointsRequest(searchOptions, appData, out requestValid);

                if (requestValid)
                {
                    // Built only after validation passes, because BuildRedeemRequest reads
                    // participantIdentity, redemptionDetails and orderInformation without null
                    // checks.
                    RedeemPointsRequest redeemRequest = BuildRedeemRequest(searchOptions);

                    // Process the redeem request
                    response = ProcessRedeemPointsResponse(redeemRequest, searchOptions.participantIdentity.accountIdentifier, appData.ClientIdentifier);
                }
                else
                {
                    // Only the first validation message is logged. The returned status lists every
                    // failed check.
                    EventServiceHelper.MakeLogEntry("Validation Failed", marsEvent, AppDomain.CurrentDomain.FriendlyName, response.status.DetailedMessage[0], Severity.Information);
                }
            }
            catch
            {
                throw;
            }
            return response;
        }

        private RedeemPointsSearchResult ValidateRedeemPointsRequest(RedeemPointsSearchOptions searchOptions, ApplicationData appData, out bool isValid)
        {
            isValid = true;
            RedeemPointsSearchResult response = new RedeemPointsSearchResult();
            try
            {
                response.status = new ServiceStatus();
                response.status.DetailedMessage = new Collection<string>();

                // A missing searchOptions returns at once, because every later check reads through
                // it.
                if (searchOptions == null)
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("SearchOptions is required");
                    response.status.StatusMessage = "Error";
                    return response;
                }

                if (string.IsNullOrEmpty(appData?.ClientIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName ClientIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }

                if (string.IsNullOrEmpty(appData?.ProgramIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName ProgramIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }


                // Verify member id
                if (string.IsNullOrEmpty(searchOptions.participantIdentity?.accountIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName accountIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }
                // currentOrderId is required because BuildRedeemRequest sends it in the Order_id
                // custom field.
                if (string.IsNullOrEmpty(searchOptions.redemptionDetails?.orderInformation?.currentOrderId))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName currentOrderId is missing");
                    response.status.StatusMessage = "Error";
                }

                // Verify point amount
                if (searchOptions.redemptionDetails?.redemptionInformation?.pointAmount == null ||
                    searchOptions.redemptionDetails.redemptionInformation.pointAmount <= 0)
                {
                    // A missing, zero or negative amount is rejected with one message. For
                    // example, 0 fails and 25 passes.
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName pointAmount is missing or invalid");
                    response.status.StatusMessage = "Error";
                }

                // Verify invoiceId (transaction reference code)
                if (string.IsNullOrEmpty(searchOptions.redemptionDetails?.redemptionInformation?.invoiceId))
                {
                    // invoiceId is required because it is sent as the redeem's transaction_number.
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName invoiceId is missing");
                    response.status.StatusMessage = "Error";
                }


            }
            catch
            {
                throw;
            }

            return response;
        }

        private RedeemPointsRequest BuildRedeemRequest(RedeemPointsSearchOptions searchOptions)
        {
            RedeemPointsRequest redeemRequest = new RedeemPointsRequest();

            try
            {
                redeemRequest.root = new RedeemPointsRequest.Root();
                // The provider body is a root object that holds a redeem array. Exactly one entry
                // is sent per call.
                redeemRequest.root.redeem = new RedeemPointsRequest.Redeem[1];
                redeemRequest.root.redeem[0] = new RedeemPointsRequest.Redeem();
                redeemRequest.root.redeem[0].customer = new RedeemPointsRequest.Customer();
                // The customer is identified by external_id, set to the caller's account
                // identifier.
                redeemRequest.root.redeem[0].customer.external_id = searchOptions.participantIdentity.accountIdentifier;
                // The amount is converted with Convert.ToInt32. A value that does not fit an int
                // throws OverflowException, which the public wrapper turns into PROCESS_FAILURE.
                redeemRequest.root.redeem[0].points_redeemed = Convert.ToInt32(searchOptions.redemptionDetails.redemptionInformation.pointAmount);
                // The invoice id becomes the transaction number of the redemption.
                redeemRequest.root.redeem[0].transaction_number = searchOptions.redemptionDetails.redemptionInformation.invoiceId;
                redeemRequest.root.redeem[0].custom_fields = new RedeemPointsRequest.Custom_Fields();
                // One custom field is sent, carrying the current order id under the name Order_id.
                redeemRequest.root.redeem[0].custom_fields.field = new RedeemPointsRequest.Field[1];
                redeemRequest.root.redeem[0].custom_fields.field[0] = new RedeemPointsRequest.Field();
                redeemRequest.root.redeem[0].custom_fields.field[0].name = "Order_id";
                redeemRequest.root.redeem[0].custom_fields.field[0].value = searchOptions.redemptionDetails.orderInformation.currentOrderId;
                // The notes text is the same fixed sentence for every redemption.
                redeemRequest.root.redeem[0].notes = "Redeeming on the rewards purchase";

            }
            catch
            {
                throw;
            }
            return redeemRequest;
        }

        private RedeemPointsResponse InvokeDALSALORRedeem(RedeemPointsRequest redeemRequest, string accountNumber, string clientIdentifier, out ServiceStatus serviceCallStatus)
        {
            GenerateTokenResponse tokenResponse = null;
            RedeemPointsResponse response = null;
            serviceCallStatus = new ServiceStatus();
            string action = string.Empty;
            string jsonResponse = string.Empty;

            try
            {
                // Generate Token
                action = "GenerateToken";
                uri = ConfigurationManager.AppSettings["GenerateTokenEndPoint"];

                // The token is requested first, on every redeem, with the key and secret from
                // configuration.
                jsonResponse = CallDALSALOR(uri, action, "POST", "", "", "");

                tokenResponse = serializer.Deserialize<GenerateTokenResponse>(jsonResponse);

                // Call Redeem        
                action = "RedeemPoints";
                uri = ConfigurationManager.AppSettings["RedeemPointsEndpoint"];
                // The program code from GetProgramCode is passed as categoryCode and appears only
                // in the log entry.
                jsonResponse = CallDALSALOR(uri, action, "POST", tokenResponse.data.accessToken, JsonConvert.SerializeObject(redeemRequest), GetProgramCode(clientIdentifier));

                // The same substring tests as the cancel call. A redeem body with
                // "success":"false" in its item or overall status goes to
                // GetMarsStatusFromDALSALORResponse, which reads it in the redeem shape.
                if ((jsonResponse.Contains("\"errors\":[") && jsonResponse.Contains("\"code\":")) ||
                    (jsonResponse.Contains("\"success\":\"false\"") || jsonResponse.Contains("\"success\": \"false\"")))
                {
                    serviceCallStatus = GetMarsStatusFromDALSALORResponse(jsonResponse);

                    EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, jsonResponse, Severity.Error);

                    response = null;
                }
                else
                {
                    // A body with no error markers is parsed and marked SUCCESS.
                    // ProcessRedeemPointsResponse then reads the redemption id from it.
                    response = serializer.Deserialize<RedeemPointsResponse>(jsonResponse);
                    serviceCallStatus = PopulateStatus(ErrorFields.SUCCESS, new Dictionary<string, string>(), true);
                }

            }
            catch (WebException webException)
            {
                // The failing call's child event, token or redeem, is saved with Mode.Error.
                UpdateProviderEvent(Mode.Error);
                if (webException != null && webException.Status == WebExceptionStatus.Timeout)
                {
                    serviceCallStatus = PopulateStatus(ErrorFields.TIMEOUT, new Dictionary<string, string>(), true);

                    EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, webException.Message, Severity.Error);
                }
                else
                {
                    // Holds the provider's CorrelationId header for the log. It stays empty or
                    // null when there is no HTTP response.
                    string correlationId = string.Empty;
                    using (var errorResponse = webException.Response)
                    {
                        using (var httpResponse = (HttpWebResponse)errorResponse)
                        {
                            using (var stream = errorResponse?.GetResponseStream() ?? Stream.Null)
                            {
                                using (var streamRead = new StreamReader(stream))
                                {
                                    // The error body alone is parsed by
                                    // GetMarsStatusFromDALSALORResponse. The provider's
                                    // CorrelationId header is appended after a '|' in the log.
                                    jsonResponse = streamRead.ReadToEnd();
                                    correlationId = httpResponse?.Headers["CorrelationId"];
                                }
                            }
                        }

                        // An empty error body is replaced by the exception message before parsing,
                        // so the status always has some DisplayMessage.
                        if (string.IsNullOrEmpty(jsonResponse))
                        {
                            jsonResponse = webException.Message;
                        }
                    }

                    // The status carries the FAIL template, with the provider's code and message
                    // in DisplayMessage when the body parsed.
                    serviceCallStatus = GetMarsStatusFromDALSALORResponse(jsonResponse);

                    // A null correlationId concatenates as an empty string, so the log still ends
                    // with "| CorrelationId: ".
                    EventServiceHelper.MakeLogEntry("Error message from DALSALOR for " + action, providerEvent, AppDomain.CurrentDomain.FriendlyName, jsonResponse + "| CorrelationId: " + correlationId, Severity.Error);
                }
            }
            catch (Exception exception)
            {
                // Non-HTTP failures give SUBSYTEM_EXCEPTION and a null response.
                UpdateProviderEvent(Mode.Error);
                serviceCallStatus = PopulateStatus(ErrorFields.SUBSYTEM_EXCEPTION, new Dictionary<string, string>(), true);
                EventServiceHelper.MakeLogEntry("ProcessingError", providerEvent, exception, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
            }
            return response;
        }

        private RedeemPointsSearchResult ProcessRedeemPointsResponse(RedeemPointsRequest redeemRequest, string accountNumber, string clientIdentifier)
        {
            ServiceStatus serviceCallStatus = null;
            RedeemPointsResponse response = null;
            RedeemPointsSearchResult result = new RedeemPointsSearchResult();

            try
            {
                // The redeem request was built before this call. Here only the token and redeem
                // calls and the status mapping run.
                response = InvokeDALSALORRedeem(redeemRequest, accountNumber, clientIdentifier, out serviceCallStatus);

                // The numeric StatusCode is compared with the leading number of
                // ErrorFields.SUCCESS.
                if (serviceCallStatus.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
                {
                    if (response != null)
                    {
                        result.transactionInformation = new TransactionInformation();
                        // The provider's redemption_id becomes transactionReferenceCode. A success
                        // body lacking response.responses.points throws NullReferenceException
                        // here, which the public wrapper returns as PROCESS_FAILURE.
                        result.transactionInformation.transactionReferenceCode = response.response.responses.points.redemption_id;
                        // providerTransactionId is filled from correlationID, as in every other
                        // successful result.
                        result.transactionInformation.providerTransactionId = correlationID;

                        result.status = serviceCallStatus;
                    }
                }
                else
                {
                    // Failure statuses from the Invoke method are returned without transaction
                    // information.
                    result.status = serviceCallStatus;
                }
                return result;
            }
            catch
            {
                throw;
            }

        }

        #endregion

        #region ReturnPoints
        public ReturnPointsSearchResult ReturnPoints(ImplementationDataObject data)
        {
            ReturnPointsSearchResult response = null;

            try
            {
                // Public entry for a points return. An exception anywhere in the translation or
                // cancel steps becomes a PROCESS_FAILURE status here.
                response = ReturnPoints(data.MethodData as ReturnPointsSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                response = new ReturnPointsSearchResult();
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                statusParameters.Add("ExternalServiceCallName", "DALSALOR");
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }
            return response;
        }

        public ReturnPointsSearchResult ReturnPoints(ReturnPointsSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            ReturnPointsSearchResult response = null;
            CancelPointsSearchOptions mappedCancelOptions = null;
            CancelPointsSearchResult mappedCancelResponse = null;

            try
            {
                // Assigned before validation so that the reverse call's events attach to this
                // request's event.
                marsEvent = iEvent;
                bool requestValid = true;

                // Validate the request
                response = ValidateReturnPointsRequest(searchOptions, appData, out requestValid);
                if (requestValid)
                {
                    // Translate return request to cancel request
                    mappedCancelOptions = TransformReturnRequestIntoCancelRequest(searchOptions);
                    // The translated options pass through the same request builder as a cancel, so
                    // a return is sent to the provider as a reverse-redeem call.
                    ReverseRedeemRequest cancelRequest = BuildCancelRequest(mappedCancelOptions);

                    // Invoke cancel functions
                    mappedCancelResponse = ProcessCancelPointsResponse(searchOptions.participantIdentity.accountIdentifier, appData.ClientIdentifier, cancelRequest);

                    // Translate response back to return, return response
                    response = TransformCancelResponseIntoReturnResponse(mappedCancelResponse);
                }
                else
                {
                    // On validation failure, the return result from the validator is returned,
                    // with all messages in DetailedMessage.
                    EventServiceHelper.MakeLogEntry("Validation Failed", marsEvent, AppDomain.CurrentDomain.FriendlyName, response.status.DetailedMessage[0], Severity.Information);
                }
            }
            catch
            {
                throw;
            }
            return response;
        }


        private ReturnPointsSearchResult ValidateReturnPointsRequest(ReturnPointsSearchOptions searchOptions, ApplicationData appData, out bool isValid)
        {
            ReturnPointsSearchResult response = new ReturnPointsSearchResult();
            isValid = true;
            try
            {
                response.status = new ServiceStatus();
                response.status.DetailedMessage = new Collection<string>();

                // A missing searchOptions returns at once, because every later check reads through
                // it.
                if (searchOptions == null)
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("SearchOptions is required");
                    response.status.StatusMessage = "Error";
                    return response;
                }

                if (string.IsNullOrEmpty(appData?.ClientIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName ClientIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }

                if (string.IsNullOrEmpty(appData?.ProgramIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName ProgramIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }


                // Verify member id
                if (string.IsNullOrEmpty(searchOptions.participantIdentity?.accountIdentifier))
                {
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName accountIdentifier is missing");
                    response.status.StatusMessage = "Error";
                }

                // Verify point amount
                if (searchOptions.returnDetails?.returnInformation?.pointAmount == null ||
                    searchOptions.returnDetails.returnInformation.pointAmount <= 0)
                {
                    // A missing, zero or negative amount is rejected, the same rule the cancel
                    // validator applies.
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName pointAmount is missing or invalid");
                    response.status.StatusMessage = "Error";
                }

                // Verify transaction reference code
                if (string.IsNullOrEmpty(searchOptions.returnDetails?.returnInformation?.originalTransactionReferenceCode))
                {
                    // The original reference code is required because it becomes the redemptionId
                    // of the reverse call.
                    isValid = false;
                    response.status.DetailedMessage.Add("RequiredFieldName originalTransactionReferenceCode is missing");
                    response.status.StatusMessage = "Error";
                }
            }
            catch
            {
                throw;
            }

            return response;
        }


        private CancelPointsSearchOptions TransformReturnRequestIntoCancelRequest(ReturnPointsSearchOptions searchOptions)
        {
            CancelPointsSearchOptions cancelOptions = new CancelPointsSearchOptions();

            try
            {
                // Pass member id
                cancelOptions.participantIdentity = new ParticipantIdentity();
                // The account identifier is copied into a new identity object, not shared with the
                // return options.
                cancelOptions.participantIdentity.accountIdentifier = searchOptions.participantIdentity.accountIdentifier;

                // Pass point amount and original transaction transaction reference
                cancelOptions.cancelDetails = new CancelDetails();
                cancelOptions.cancelDetails.cancelInformation = new CancelInformation();
                // The amount and the original reference code are copied unchanged; these, with the
                // account, are what BuildCancelRequest reads.
                cancelOptions.cancelDetails.cancelInformation.pointAmount = searchOptions.returnDetails.returnInformation.pointAmount;
                cancelOptions.cancelDetails.cancelInformation.originalTransactionReferenceCode = searchOptions.returnDetails.returnInformation.originalTransactionReferenceCode;
                // invoiceId is copied into the cancel information along with the order ids below.
                cancelOptions.cancelDetails.cancelInformation.invoiceId = searchOptions.returnDetails.returnInformation.invoiceId;

                cancelOptions.cancelDetails.cancelOrderInformation = new OrderInformation();
                // Order information is optional, as the validation above allows; without it the
                // order ids stay empty.
                cancelOptions.cancelDetails.cancelOrderInformation.originalOrderId = searchOptions.returnDetails.returnOrderInformation?.originalOrderId;
                cancelOptions.cancelDetails.cancelOrderInformation.currentOrderId = searchOptions.returnDetails.returnOrderInformation?.currentOrderId;
            }
            catch
            {
                throw;
            }

            return cancelOptions;
        }


        private ReturnPointsSearchResult TransformCancelResponseIntoReturnResponse(CancelPointsSearchResult cancelPointsSearchResult)
        {

            // The translation back copies only the reference code and the status.
            ReturnPointsSearchResult returnResult = new ReturnPointsSearchResult();

            // The transaction details are copied only when the status code is the success code.
            // The cancel status is passed through either way.
            if (cancelPointsSearchResult.status.StatusCode == GetStatusCodeFromErrorMessage(ErrorFields.SUCCESS))
            {
                returnResult.transactionInformation = new TransactionInformation();
                // Reads the transaction information that ProcessCancelPointsResponse fills when a
                // success status comes with a parsed reversal.
                returnResult.transactionInformation.transactionReferenceCode = cancelPointsSearchResult.transactionInformation.transactionReferenceCode;
                // providerTransactionId is set from correlationID directly, the same field the
                // cancel result used.
                returnResult.transactionInformation.providerTransactionId = correlationID;
            }
            // The cancel status, success or failure, becomes the return status as the same object.
            returnResult.status = cancelPointsSearchResult.status;

            return returnResult;
        }

        #endregion

        #region Base Methods

        /// <summary>
        /// Create and Initialize the new Provider Event
        /// </summary>
        /// <param name="parentEvent">Parent Event (Engine Event)</param>
        private void InitializeProviderEvent(IEvent parentEvent, string operationName)
        {
            // Starts the child event for one HTTP call. It is named "DALSALOR." plus the action,
            // parented to the given event, and saved at once. Each call replaces providerEvent, so
            // the token event is no longer referenced once the business call starts.
            try
            {
                // Initialize and Start Provider Event
                string managedService = "DALSALOR";
                // The event name is "DALSALOR." followed by the action. For example,
                // "DALSALOR.GetCustomer" is the service code that is looked up for the event's
                // ServiceID.
                this.providerEvent = InitializeEvent(managedService + "." + operationName, marsEvent.ClientName, parentEvent);
                // Saved immediately in Start mode. UpdateProviderEvent later saves the same event
                // again with its end time and final mode.
                EventServiceHelper.CreateEvent(this.providerEvent as MMSEvent);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Initialize Event Object
        /// </summary>
        /// <param name="serviceCode">Service Code</param>
        /// <param name="clientName">Client Name</param>
        /// <param name="parentEvent">Parent Event</param>
        /// <returns></returns>
        private IEvent InitializeEvent(string serviceCode, string clientName, IEvent parentEvent)
        {
            IEvent eventObject = null;
            try
            {
                // Builds a new event in memory only; InitializeProviderEvent saves it.
                eventObject = new MMSEvent();
                // The 'as' cast gives a null parent when the given event is not an MMSEvent,
                // though TransactionID is still read from it below.
                eventObject.ParentEvent = parentEvent as MMSEvent;
                eventObject.EventID = Guid.NewGuid();
                // The child shares the parent's TransactionID, so all HTTP events of one operation
                // group under the same transaction.
                eventObject.TransactionID = parentEvent.TransactionID;
                // The service code, such as "DALSALOR.RedeemPoints", is turned into a ServiceID by
                // lookup.
                eventObject.ServiceID = EventServiceHelper.GetServiceIdFromServiceCode(serviceCode);
                eventObject.ClientName = clientName;
                eventObject.StartDateTime = DateTime.Now;
                // New events start in Mode.Start with the current time. CallDALSALOR resets the
                // start just before sending.
                eventObject.Mode = Mode.Start;
            }
            catch
            {
                throw;
            }
            return eventObject;
        }

        /// <summary>
        /// Update the Provider event and save the event
        /// </summary>
        /// <param name="mode">Event Mode</param>
        private void UpdateProviderEvent(Mode mode)
        {
            try
            {
                // Closes whichever child event is current. Callers rely on providerEvent still
                // being the event of the call that just finished or failed.
                this.providerEvent.EndDateTime = DateTime.Now;
                this.providerEvent.Mode = mode;
                // The same event object is saved a second time, now with its end time and final
                // mode.
                EventServiceHelper.CreateEvent(this.providerEvent as MMSEvent);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Populate Status
        /// </summary>
        /// <param name="errorMessage">Error Message</param>
        /// <param name="parameters">Parameters</param>
        /// <param name="populateDetailedMessage">Populate Detailed Message flag</param>
        /// <returns>ServiceStatus</returns>
        private ServiceStatus PopulateStatus(string errorMessage, Dictionary<string, string> parameters, bool populateDetailedMessage)
        {
            // Turns a pipe-delimited template from ErrorFields into a ServiceStatus.
            int statusCode = 0;
            ServiceStatus serviceCallStatus = null;
            try
            {
                serviceCallStatus = new ServiceStatus();
                serviceCallStatus.DetailedMessage = new Collection<string>();
                // This expects at least three '|' segments: code, detail template and status
                // message. For example, "500|{ErrorCode} from {ExternalServiceCallName}|Error"
                // with ErrorCode=500 and ExternalServiceCallName=DALSALOR gives code 500, detail
                // "500 from DALSALOR" and message "Error". With fewer segments it throws
                // IndexOutOfRangeException.
                string[] errorMessageInfo = errorMessage.Split('|');
                if (errorMessageInfo.Length > 0)
                {
                    // Segment 0 is parsed as an int, and a non-numeric head gives StatusCode 0.
                    // GetStatusCodeFromErrorMessage reads the same head as a long, and the success
                    // checks compare the two.
                    serviceCallStatus.StatusCode = (Int32.TryParse(errorMessageInfo[0], out statusCode)) ? statusCode : 0;
                    if (populateDetailedMessage)
                    {
                        // The detail text is segment 1 and is read only when
                        // populateDetailedMessage is true. Segment 2 below is read in either case.
                        string message = errorMessageInfo[1];
                        if (parameters != null)
                        {
                            // Each parameter key is replaced by its value wherever it appears, and
                            // then braces are stripped. With null parameters or an empty
                            // dictionary, the template text is added unchanged, braces included.
                            foreach (KeyValuePair<string, string> param in parameters)
                            {
                                message = message.Replace(param.Key, param.Value);
                                message = message.Replace("{", "");
                                message = message.Replace("}", "");
                            }
                        }
                        serviceCallStatus.DetailedMessage.Add(message);
                    }
                    // The third segment becomes StatusMessage, the short text that sits beside the
                    // numeric code.
                    serviceCallStatus.StatusMessage = errorMessageInfo[2];
                }
            }
            catch
            {
                throw;
            }
            return serviceCallStatus;
        }

        #endregion

        #region Placeholder methods

        public IssuePointsSearchResult IssuePoints(ImplementationDataObject data)
        {

            IssuePointsSearchResult response = null;
            try
            {
                // Public entry for issuing points. The operation has no provider call, so this
                // only forwards to the overload below.
                response = IssuePoints(data.MethodData as IssuePointsSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                // response is still null at this point, because the overload's return was never
                // assigned.
                if (response == null)
                {
                    response = new IssuePointsSearchResult();
                }
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                // These values are substituted into the PROCESS_FAILURE detail template by
                // PopulateStatus.
                statusParameters.Add("ExternalServiceCallName", "ABS");
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }
            return response;
        }

        public IssuePointsSearchResult IssuePoints(IssuePointsSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            var response = new IssuePointsSearchResult();
            try
            {
                marsEvent = iEvent;
                // No provider call is made. The NOT_IMPLEMENTED template gives the status, and
                // with null parameters its detail text is added unchanged.
                response.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                // The whole result object is passed to the log entry against the caller's event.
                EventServiceHelper.MakeLogEntry("IssuePointsResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, response, Severity.Information);
            }
            catch { throw; }
            return response;
        }

        public ReversePointsSearchResult ReversePoints(ImplementationDataObject data)
        {

            ReversePointsSearchResult response = null;
            try
            {
                // Public entry for reversing points, which forwards to the not-implemented
                // overload below.
                response = ReversePoints(data.MethodData as ReversePointsSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (response == null)
                {
                    response = new ReversePointsSearchResult();
                }
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                // These values fill the PROCESS_FAILURE detail template when the overload throws.
                statusParameters.Add("ExternalServiceCallName", "ABS");
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }
            return response;
        }

        public ReversePointsSearchResult ReversePoints(ReversePointsSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            var response = new ReversePointsSearchResult();
            try
            {
                marsEvent = iEvent;
                // Returns the NOT_IMPLEMENTED status without contacting the provider.
                response.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("ReversePointsResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, response, Severity.Information);
            }
            catch { throw; }
            return response;
        }

        public TransactionSearchResult TransactionHistory(ImplementationDataObject data)
        {

            TransactionSearchResult response = null;
            try
            {
                // Public entry for transaction history, which forwards to the not-implemented
                // overload.
                response = TransactionHistory(data.MethodData as TransactionSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (response == null)
                {
                    response = new TransactionSearchResult();
                }
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                // Substituted into the PROCESS_FAILURE template only on the exception path.
                statusParameters.Add("ExternalServiceCallName", "Blackhawk");
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }
            return response;
        }

        public TransactionSearchResult TransactionHistory(TransactionSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            var response = new TransactionSearchResult();
            try
            {
                marsEvent = iEvent;
                // No provider call; the result carries only the NOT_IMPLEMENTED status.
                response.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("TransactionHistoryResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, response, Severity.Information);
            }
            catch { throw; }
            return response;
        }

        public HoldPointsSearchResult HoldPoints(ImplementationDataObject data)
        {

            HoldPointsSearchResult response = null;
            try
            {
                // Public entry for holding points, which forwards to the not-implemented overload.
                response = HoldPoints(data.MethodData as HoldPointsSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (response == null)
                {
                    response = new HoldPointsSearchResult();
                }
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                statusParameters.Add("ExternalServiceCallName", "ABS");
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }
            return response;
        }

        public HoldPointsSearchResult HoldPoints(HoldPointsSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            var response = new HoldPointsSearchResult();
            try
            {
                marsEvent = iEvent;
                // No provider call; the NOT_IMPLEMENTED status is set and logged.
                response.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("HoldPointsResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, response, Severity.Information);
            }
            catch { throw; }
            return response;
        }

        public ServiceStausSearchResult ServiceStatusCheck(ImplementationDataObject data)
        {

            ServiceStausSearchResult response = null;
            try
            {
                // Public entry for the service status check, which forwards to the not-implemented
                // overload.
                response = ServiceStatusCheck(data.MethodData as ServiceStatusCheckSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (response == null)
                {
                    response = new ServiceStausSearchResult();
                }
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                statusParameters.Add("ExternalServiceCallName", "ABS");
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }
            return response;
        }

        public ServiceStausSearchResult ServiceStatusCheck(ServiceStatusCheckSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            var response = new ServiceStausSearchResult();
            try
            {
                marsEvent = iEvent;
                // The status check makes no HTTP call, so it reports NOT_IMPLEMENTED rather than
                // the provider's availability.
                response.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("ServiceStatusCheckResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, response, Severity.Information);
            }
            catch { throw; }
            return response;
        }

        public AccountBalancesSearchResult AccountBalances(ImplementationDataObject data)
        {

            AccountBalancesSearchResult response = null;
            try
            {
                // Public entry for account balances, which forwards to the not-implemented
                // overload.
                response = AccountBalances(data.MethodData as ParticipantIdentity, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (response == null)
                {
                    response = new AccountBalancesSearchResult();
                }
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                statusParameters.Add("ExternalServiceCallName", "ABS");
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }
            return response;
        }

        public AccountBalancesSearchResult AccountBalances(ParticipantIdentity participantIdentity, ApplicationData appData, IEvent iEvent)
        {
            var response = new AccountBalancesSearchResult();
            try
            {
                marsEvent = iEvent;
                // No provider call; the NOT_IMPLEMENTED status is set and logged against the
                // caller's event.
                response.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("AccountBalancesResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, response, Severity.Information);
            }
            catch { throw; }
            return response;
        }

        public TransactionExtendedSearchResult TransactionHistoryExtended(ImplementationDataObject data)
        {

            TransactionExtendedSearchResult response = null;
            try
            {
                // Public entry for extended transaction history, which forwards to the
                // not-implemented overload.
                response = TransactionHistoryExtended(data.MethodData as TransactionExtendedSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (response == null)
                {
                    response = new TransactionExtendedSearchResult();
                }
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                statusParameters.Add("ExternalServiceCallName", "ABS");
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }
            return response;
        }

        public TransactionExtendedSearchResult TransactionHistoryExtended(TransactionExtendedSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            var response = new TransactionExtendedSearchResult();
            try
            {
                marsEvent = iEvent;
                // No provider call; the result carries only the NOT_IMPLEMENTED status.
                response.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("TransactionHistoryExtendedResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, response, Severity.Information);
            }
            catch { throw; }
            return response;
        }

        public AccountBalancesByDescriptionSearchResult AccountBalancesByDescription(ImplementationDataObject data)
        {

            AccountBalancesByDescriptionSearchResult response = null;
            try
            {
                // Public entry for balances by description, which forwards to the not-implemented
                // overload.
                response = AccountBalancesByDescription(data.MethodData as AccountBalancesByDescriptionSearchOptions, data.appData, data.iEvent);
            }
            catch (Exception ex)
            {
                if (response == null)
                {
                    response = new AccountBalancesByDescriptionSearchResult();
                }
                Dictionary<string, string> statusParameters = new Dictionary<string, string>();
                statusParameters.Add("ExternalServiceCallName", "ABS");
                statusParameters.Add("ErrorCode", GetStatusCodeFromErrorMessage(ErrorFields.PROCESS_FAILURE).ToString());
                statusParameters.Add("ErrorDescription", "ProcessingError");
                response.status = PopulateStatus(ErrorFields.PROCESS_FAILURE, statusParameters, true);
                EventServiceHelper.MakeLogEntry("ProcessingError", marsEvent, ex, AppDomain.CurrentDomain.FriendlyName, Severity.Error);
                return response;
            }
            return response;
        }

        public AccountBalancesByDescriptionSearchResult AccountBalancesByDescription(AccountBalancesByDescriptionSearchOptions searchOptions, ApplicationData appData, IEvent iEvent)
        {
            var response = new AccountBalancesByDescriptionSearchResult();
            try
            {
                marsEvent = iEvent;
                // No provider call; the NOT_IMPLEMENTED status is set, and the result is logged
                // before being returned.
                response.status = PopulateStatus(ErrorFields.NOT_IMPLEMENTED, null, true);
                EventServiceHelper.MakeLogEntry("AccountBalancesByDescriptionResponse", marsEvent, AppDomain.CurrentDomain.FriendlyName, response, Severity.Information);
            }
            catch { throw; }
            return response;
        }

        #endregion
    }


}

// Does the engine's part for one call: mono Example.exe <Operation> <request.json>, where the file
// holds {"appData": {...}, "methodData": {...}}. Prints the operation's result as indented JSON.
using System;
using System.Collections.Generic;
using System.IO;
using DALSALOR;
using MarsFramework.Entities;
using MarsFramework.Helpers;
using MarsFramework.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obvifen.MMS.Entities.Core;
using Obvifen.MMS.Entities.Performance;
using Obvifen.MMS.Entities.PointsBank;

namespace Example
{
    public static class Program
    {
        /// <summary>The type of methodData that each operation takes.</summary>
        private static readonly Dictionary<string, Type> methodDataTypes = new Dictionary<string, Type>
        {
            { "AccountInfo", typeof(ParticipantIdentity) },
            { "Demographics", typeof(ParticipantIdentity) },
            { "PointBalance", typeof(ParticipantIdentity) },
            { "RedeemPoints", typeof(RedeemPointsSearchOptions) },
            { "CancelPoints", typeof(CancelPointsSearchOptions) },
            { "ReturnPoints", typeof(ReturnPointsSearchOptions) },
            { "IssuePoints", typeof(IssuePointsSearchOptions) },
            { "ReversePoints", typeof(ReversePointsSearchOptions) },
            { "TransactionHistory", typeof(TransactionSearchOptions) },
            { "HoldPoints", typeof(HoldPointsSearchOptions) },
            { "ServiceStatusCheck", typeof(ServiceStatusCheckSearchOptions) },
            { "AccountBalances", typeof(ParticipantIdentity) },
            { "TransactionHistoryExtended", typeof(TransactionExtendedSearchOptions) },
            { "AccountBalancesByDescription", typeof(AccountBalancesByDescriptionSearchOptions) },
        };

        /// <summary>
        /// Returns 2 on bad arguments and 0 once the operation returns, whatever status its result
        /// carries. A missing file or malformed JSON ends the run with an exception instead.
        /// </summary>
        public static int Main(string[] args)
        {
            // Each key of methodDataTypes names a method of IPointsBankImpl, so passing this check
            // is what lets the reflection call below find the operation.
            if (args.Length != 2 || !methodDataTypes.ContainsKey(args[0]))
            {
                Console.Error.WriteLine("usage: mono Example.exe <Operation> <request.json>\noperations: " + string.Join(", ", methodDataTypes.Keys));
                return 2;
            }
            JObject request = JObject.Parse(File.ReadAllText(args[1]));
            // A missing appData or methodData key leaves that property null. methodData is bound
            // to the type mapped for the operation, so for RedeemPoints it becomes a
            // RedeemPointsSearchOptions.
            var data = new ImplementationDataObject
            {
                appData = request["appData"]?.ToObject<ApplicationData>(),
                MethodData = request["methodData"]?.ToObject(methodDataTypes[args[0]])
            };
            // The caller's event gets fresh event and transaction IDs and takes its client name
            // from appData, which is null when appData is absent. It is recorded before the
            // adapter exists and set on data so the operation receives it.
            var callerEvent = new MMSEvent { EventID = Guid.NewGuid(), TransactionID = Guid.NewGuid(), ClientName = data.appData?.ClientIdentifier };
            data.iEvent = callerEvent;
            EventServiceHelper.CreateEvent(callerEvent);

            using (IPointsBankImpl adapter = new DALSALORPointBankService())
            {
                // GetMethod finds the interface method by the operation's name, and Invoke passes
                // data as its single argument. An exception thrown inside the operation arrives
                // wrapped in a TargetInvocationException.
                object result = typeof(IPointsBankImpl).GetMethod(args[0]).Invoke(adapter, new object[] { data });
                Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
            }
            return 0;
        }
    }
}

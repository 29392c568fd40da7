using System;
using DALSALOR;
using MarsFramework.Entities;
using MarsFramework.Interfaces;
using Obvifen.MMS.Entities.Core;
using Obvifen.MMS.Entities.Performance;

namespace DALSALOR.Tests
{
    /// <summary>
    /// Calls the adapter as the engine does: a new adapter for the call, through IPointsBankImpl,
    /// with the caller's event.
    /// </summary>
    internal static class Engine
    {
        public static T Call<T>(Func<IPointsBankImpl, ImplementationDataObject, T> operation, object methodData, string clientIdentifier = "UPSCONSPTS", string programIdentifier = "RETAIL")
        {
            var data = new ImplementationDataObject
            {
                MethodData = methodData,
                appData = new ApplicationData { ClientIdentifier = clientIdentifier, ProgramIdentifier = programIdentifier },
                iEvent = new MMSEvent { EventID = Guid.NewGuid(), TransactionID = Guid.NewGuid(), ClientName = "UPSCONSPTS" }
            };
            using (IPointsBankImpl adapter = new DALSALORPointBankService())
            {
                return operation(adapter, data);
            }
        }

        /// <summary>The code of a status from the engine's catalogue.</summary>
        public static int Code(string errorField)
        {
            return int.Parse(errorField.Split('|')[0]);
        }

        public static ParticipantIdentity Member(string accountIdentifier)
        {
            return new ParticipantIdentity { accountIdentifier = accountIdentifier };
        }
    }
}

// Stand-in for the loyalty engine's event and log service: it writes each event and each log entry
// as one line to standard error, so that a run shows every provider event under its caller's event.
using System;
using Newtonsoft.Json;
using Obvifen.MMS.Entities.Performance;
using Obvifen.MMS.Entities.Performance.Interfaces;

namespace MarsFramework.Helpers
{
    public static class EventServiceHelper
    {
        public static void CreateEvent(MMSEvent mmsEvent)
        {
            Console.Error.WriteLine("event {0} {1} parent={2} transaction={3} client={4} mode={5}", mmsEvent.EventID, mmsEvent.ServiceID,
                mmsEvent.ParentEvent?.EventID, mmsEvent.TransactionID, mmsEvent.ClientName, mmsEvent.Mode);
        }

        /// <summary>The engine's service registry is not here: a service is known by its code.</summary>
        public static string GetServiceIdFromServiceCode(string serviceCode)
        {
            return serviceCode;
        }

        public static void MakeLogEntry(string title, IEvent iEvent, string applicationName, object detail, Severity severity)
        {
            Write(title, iEvent, applicationName, detail as string ?? JsonConvert.SerializeObject(detail), severity);
        }

        public static void MakeLogEntry(string title, IEvent iEvent, Exception exception, string applicationName, Severity severity)
        {
            Write(title, iEvent, applicationName, exception.GetType().Name + ": " + exception.Message, severity);
        }

        private static void Write(string title, IEvent iEvent, string applicationName, string detail, Severity severity)
        {
            Console.Error.WriteLine("log   {0} {1} [{2}] {3} {4}", iEvent?.EventID, severity, applicationName, title, detail);
        }
    }
}

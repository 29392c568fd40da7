// Stand-in for the loyalty engine's performance events: the caller's event and the adapter's
// provider events under it.
using System;
using Obvifen.MMS.Entities.Performance.Interfaces;

namespace Obvifen.MMS.Entities.Performance.Interfaces
{
    public interface IEvent
    {
        Guid EventID { get; set; }
        Guid TransactionID { get; set; }
        string ServiceID { get; set; }
        string ClientName { get; set; }
        MMSEvent ParentEvent { get; set; }
        DateTime StartDateTime { get; set; }
        DateTime EndDateTime { get; set; }
        Mode Mode { get; set; }
    }
}

namespace Obvifen.MMS.Entities.Performance
{
    public enum Mode
    {
        Start,
        Success,
        Error
    }

    public class MMSEvent : IEvent
    {
        public Guid EventID { get; set; }
        public Guid TransactionID { get; set; }
        public string ServiceID { get; set; }
        public string ClientName { get; set; }
        public MMSEvent ParentEvent { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public Mode Mode { get; set; }
    }
}

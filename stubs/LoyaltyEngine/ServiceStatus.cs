// Stand-in for the loyalty engine's status entity, which every operation's result carries.
using System.Collections.ObjectModel;

namespace Obvifen.MMS.Entities
{
    public class ServiceStatus
    {
        public int StatusCode { get; set; }
        public string StatusMessage { get; set; }
        public Collection<string> DetailedMessage { get; set; }
        public string DisplayMessage { get; set; }
    }
}

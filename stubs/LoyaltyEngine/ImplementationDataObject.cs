// Stand-in for the loyalty engine's call data: what the engine hands to every adapter operation.
using Obvifen.MMS.Entities.Performance.Interfaces;

namespace MarsFramework.Entities
{
    public class ImplementationDataObject
    {
        /// <summary>The operation's own request: a ParticipantIdentity or a …SearchOptions.</summary>
        public object MethodData { get; set; }
        public ApplicationData appData { get; set; }
        public IEvent iEvent { get; set; }
    }

    public class ApplicationData
    {
        public string ClientIdentifier { get; set; }
        public string ProgramIdentifier { get; set; }
    }
}

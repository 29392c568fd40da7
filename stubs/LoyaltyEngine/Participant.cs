// Stand-in for the loyalty engine's participant entities: the member an adapter looks up.
using System.Collections.ObjectModel;

namespace Obvifen.MMS.Entities.Core
{
    public class Participant
    {
        public ParticipantIdentity participantIdentity { get; set; }
        public ParticipantPointBalance pointBalance { get; set; }
        public ParticipantConfigurations participantConfigurations { get; set; }
        public Obvifen.MMS.Entities.Participant.IndividualInformation contactInformation { get; set; }
    }

    public class ParticipantIdentity
    {
        public string accountIdentifier { get; set; }
        public Collection<AccountParm> accountParms { get; set; }
    }

    public class AccountParm
    {
        public string parmGroupName { get; set; }
        public string parmName { get; set; }
        public string parmValue { get; set; }
    }

    public class ParticipantPointBalance
    {
        public string pointBalance { get; set; }
        public decimal pointConversionRate { get; set; }
    }

    public class ParticipantConfigurations
    {
        public bool anonymousParticipant { get; set; }
        public bool allowLogin { get; set; }
        public bool allowRedemption { get; set; }
        public bool accountSuspended { get; set; }
    }
}

namespace Obvifen.MMS.Entities.Participant
{
    public class IndividualInformation
    {
        public ParticipantDemographics contactInformation { get; set; }
    }

    public class ParticipantDemographics
    {
        public ContactName contactName { get; set; }
        public Collection<Address> addresses { get; set; }
        public Collection<ContactNumber> contactNumbers { get; set; }
        public string emailAddress { get; set; }
    }

    public class ContactName
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
    }

    public class Address
    {
        public string addressLine1 { get; set; }
        public string city { get; set; }
        public string postalCode { get; set; }
        public string stateProvince { get; set; }
    }

    public class ContactNumber
    {
        public string phoneNumber { get; set; }
    }
}

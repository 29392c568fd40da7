// Stand-in for the loyalty engine's points-bank entities: the options each operation takes and the
// result it answers with.
using Obvifen.MMS.Entities.Core;

namespace Obvifen.MMS.Entities.PointsBank
{
    /// <summary>Every result starts with an empty status that the adapter fills in or replaces.</summary>
    public abstract class SearchResult
    {
        public ServiceStatus status { get; set; } = new ServiceStatus();
    }

    public class AccountInfoSearchResult : SearchResult { public Core.Participant participant { get; set; } }
    public class DemographicsSearchResult : SearchResult { public Core.Participant participant { get; set; } }
    public class PointBalanceSearchResult : SearchResult { public Core.Participant participant { get; set; } }
    public class RedeemPointsSearchResult : SearchResult { public TransactionInformation transactionInformation { get; set; } }
    public class CancelPointsSearchResult : SearchResult { public TransactionInformation transactionInformation { get; set; } }
    public class ReturnPointsSearchResult : SearchResult { public TransactionInformation transactionInformation { get; set; } }
    public class IssuePointsSearchResult : SearchResult { }
    public class ReversePointsSearchResult : SearchResult { }
    public class TransactionSearchResult : SearchResult { }
    public class HoldPointsSearchResult : SearchResult { }
    public class ServiceStausSearchResult : SearchResult { }
    public class AccountBalancesSearchResult : SearchResult { }
    public class TransactionExtendedSearchResult : SearchResult { }
    public class AccountBalancesByDescriptionSearchResult : SearchResult { }

    public class IssuePointsSearchOptions { }
    public class ReversePointsSearchOptions { }
    public class TransactionSearchOptions { }
    public class HoldPointsSearchOptions { }
    public class ServiceStatusCheckSearchOptions { }
    public class TransactionExtendedSearchOptions { }
    public class AccountBalancesByDescriptionSearchOptions { }

    public class RedeemPointsSearchOptions
    {
        public ParticipantIdentity participantIdentity { get; set; }
        public RedemptionDetails redemptionDetails { get; set; }
    }

    public class RedemptionDetails
    {
        public RedemptionInformation redemptionInformation { get; set; }
        public OrderInformation orderInformation { get; set; }
    }

    public class RedemptionInformation
    {
        public decimal? pointAmount { get; set; }
        public string invoiceId { get; set; }
    }

    public class CancelPointsSearchOptions
    {
        public ParticipantIdentity participantIdentity { get; set; }
        public CancelDetails cancelDetails { get; set; }
    }

    public class CancelDetails
    {
        public CancelInformation cancelInformation { get; set; }
        public OrderInformation cancelOrderInformation { get; set; }
    }

    public class CancelInformation
    {
        public decimal? pointAmount { get; set; }
        public string originalTransactionReferenceCode { get; set; }
        public string invoiceId { get; set; }
    }

    public class ReturnPointsSearchOptions
    {
        public ParticipantIdentity participantIdentity { get; set; }
        public ReturnDetails returnDetails { get; set; }
    }

    public class ReturnDetails
    {
        public ReturnInformation returnInformation { get; set; }
        public OrderInformation returnOrderInformation { get; set; }
    }

    public class ReturnInformation
    {
        public decimal? pointAmount { get; set; }
        public string originalTransactionReferenceCode { get; set; }
        public string invoiceId { get; set; }
    }

    public class OrderInformation
    {
        public string originalOrderId { get; set; }
        public string currentOrderId { get; set; }
    }

    public class TransactionInformation
    {
        public string transactionReferenceCode { get; set; }
        public string providerTransactionId { get; set; }
    }
}

/*
 * Checks the answers the adapter gives before it reaches the points API: the fixed status of the
 * operations it leaves unimplemented, and the messages its request checks produce. AssertInvalid
 * compares the whole list of messages in order, so each case pins down both which fields are
 * reported and the order in which each operation checks them. Empty strings given for member,
 * client or program identifiers count as missing, and a null request shows where an operation
 * stops early.
 */
using System;
using MarsFramework;
using MarsFramework.Entities;
using MarsFramework.Interfaces;
using Obvifen.MMS.Entities.Core;
using Obvifen.MMS.Entities.PointsBank;
using Xunit;

namespace DALSALOR.Tests
{
    /// <summary>
    /// What the adapter answers without calling the points API: the placeholders and the request
    /// checks. No server runs for these.
    /// </summary>
    public class ValidationTests
    {
        /// <summary>
        /// Assert.Equal on the two sequences needs the same messages in the same order and number,
        /// not just the same set.
        /// </summary>
        private static void AssertInvalid(SearchResult result, params string[] messages)
        {
            Assert.Equal("Error", result.status.StatusMessage);
            Assert.Equal(messages, result.status.DetailedMessage);
        }

        [Fact]
        public void PlaceholderOperationsAnswerNotImplemented()
        {
            var placeholders = new Func<IPointsBankImpl, ImplementationDataObject, SearchResult>[]
            {
                (adapter, data) => adapter.IssuePoints(data),
                (adapter, data) => adapter.ReversePoints(data),
                (adapter, data) => adapter.TransactionHistory(data),
                (adapter, data) => adapter.HoldPoints(data),
                (adapter, data) => adapter.ServiceStatusCheck(data),
                (adapter, data) => adapter.AccountBalances(data),
                (adapter, data) => adapter.TransactionHistoryExtended(data),
                (adapter, data) => adapter.AccountBalancesByDescription(data),
            };
            foreach (var placeholder in placeholders)
            {
                // Passing null data shows that these operations answer without looking at the
                // request.
                SearchResult result = Engine.Call(placeholder, null);
                Assert.Equal(Engine.Code(ErrorFields.NOT_IMPLEMENTED), result.status.StatusCode);
                // The expected message is the third pipe-separated field of the NOT_IMPLEMENTED
                // constant, so the test keeps up with that constant if it changes.
                Assert.Equal(ErrorFields.NOT_IMPLEMENTED.Split('|')[2], result.status.StatusMessage);
            }
        }

        [Fact]
        public void LookupsReportTheMissingFields()
        {
            // AccountInfo reports the account before the client identifier, the opposite order
            // from Demographics below.
            AssertInvalid(Engine.Call((adapter, data) => adapter.AccountInfo(data), Engine.Member(""), clientIdentifier: ""),
                "RequiredFieldName accountIdentifier is missing",
                "RequiredFieldName ClientIdentifier is missing");
            // A null request to PointBalance is reported as a missing account, unlike
            // Demographics, which reports a missing request.
            AssertInvalid(Engine.Call((adapter, data) => adapter.PointBalance(data), null),
                "RequiredFieldName accountIdentifier is missing");
            // Demographics lists every missing field, and stops at a missing request.
            AssertInvalid(Engine.Call((adapter, data) => adapter.Demographics(data), null),
                "request is required");
            // The two positional empty strings blank both the client and the program identifiers,
            // which Demographics reports before the account.
            AssertInvalid(Engine.Call((adapter, data) => adapter.Demographics(data), Engine.Member(""), "", ""),
                "RequiredFieldName ClientIdentifier is missing",
                "RequiredFieldName ProgramIdentifier is missing",
                "RequiredFieldName accountIdentifier is missing");
        }

        [Fact]
        public void RedeemCancelAndReturnReportTheMissingFields()
        {
            AssertInvalid(Engine.Call((adapter, data) => adapter.RedeemPoints(data), null),
                "SearchOptions is required");
            // A point amount of zero counts as missing or invalid. The member, client and program
            // identifiers stay valid, so only the redemption fields are reported.
            var redeem = new RedeemPointsSearchOptions
            {
                participantIdentity = Engine.Member("M1001"),
                redemptionDetails = new RedemptionDetails { redemptionInformation = new RedemptionInformation { pointAmount = 0 } }
            };
            AssertInvalid(Engine.Call((adapter, data) => adapter.RedeemPoints(data), redeem),
                "RequiredFieldName currentOrderId is missing",
                "RequiredFieldName pointAmount is missing or invalid",
                "RequiredFieldName invoiceId is missing");
            // An empty options object has no participant and no cancel details, so every cancel
            // field is reported after the blanked program identifier.
            AssertInvalid(Engine.Call((adapter, data) => adapter.CancelPoints(data), new CancelPointsSearchOptions(), programIdentifier: ""),
                "RequiredFieldName ProgramIdentifier is missing",
                "RequiredFieldName accountIdentifier is missing",
                "RequiredFieldName pointAmount is missing or invalid",
                "RequiredFieldName originalTransactionReferenceCode is missing");
            // Return checks the same fields as cancel, with the client identifier blanked here
            // instead of the program identifier.
            AssertInvalid(Engine.Call((adapter, data) => adapter.ReturnPoints(data), new ReturnPointsSearchOptions(), clientIdentifier: ""),
                "RequiredFieldName ClientIdentifier is missing",
                "RequiredFieldName accountIdentifier is missing",
                "RequiredFieldName pointAmount is missing or invalid",
                "RequiredFieldName originalTransactionReferenceCode is missing");
        }
    }
}

/*
 * Exercises the operations that move points (redeem, cancel and return), checking both the status
 * and the member's balance read back afterwards. Three helpers build the request objects and send
 * them through Engine.Call. Cancel and the return test need the reference code of an earlier
 * redemption, so they redeem first inside the same server run. The expected balances assume that,
 * in each using block, M1001 starts at 5000 and M1002 at 250, and that the server numbers
 * redemptions RD1 and reversals RV1, RV2 in order.
 */
using MarsFramework;
using Obvifen.MMS.Entities.PointsBank;
using Xunit;

namespace DALSALOR.Tests
{
    [Collection("points server")]
    public class RedeemTests
    {
        /// <summary>
        /// Builds a redemption with fixed invoice and order ids so that only the member and the
        /// amount change between tests, and the validation tests show that both ids are required.
        /// </summary>
        private static RedeemPointsSearchResult Redeem(string member, decimal points)
        {
            var options = new RedeemPointsSearchOptions
            {
                participantIdentity = Engine.Member(member),
                redemptionDetails = new RedemptionDetails
                {
                    redemptionInformation = new RedemptionInformation { pointAmount = points, invoiceId = "INV-1" },
                    orderInformation = new OrderInformation { currentOrderId = "ORD-1" }
                }
            };
            return Engine.Call((adapter, data) => adapter.RedeemPoints(data), options);
        }

        /// <summary>
        /// The redemption being reversed is named by originalTransactionReferenceCode, which the
        /// tests take from an earlier Redeem result.
        /// </summary>
        private static CancelPointsSearchResult Cancel(string member, string redemptionId, decimal points)
        {
            var options = new CancelPointsSearchOptions
            {
                participantIdentity = Engine.Member(member),
                cancelDetails = new CancelDetails { cancelInformation = new CancelInformation { pointAmount = points, originalTransactionReferenceCode = redemptionId } }
            };
            return Engine.Call((adapter, data) => adapter.CancelPoints(data), options);
        }

        private static string Balance(string member)
        {
            // Reads the balance with a separate PointBalance call, so each check shows what the
            // server stored rather than what the write call returned.
            return Engine.Call((adapter, data) => adapter.PointBalance(data), Engine.Member(member)).participant.pointBalance.pointBalance;
        }

        [Fact]
        public void RedeemDeductsThePoints()
        {
            using (PointsServerFixture.Start())
            {
                var result = Redeem("M1001", 1200);

                Assert.Equal(Engine.Code(ErrorFields.SUCCESS), result.status.StatusCode);
                Assert.Equal("RD1", result.transactionInformation.transactionReferenceCode);
                // Redeeming 1200 from 5000 leaves 3800.
                Assert.Equal("3800", Balance("M1001"));
            }
        }

        [Fact]
        public void CancelGivesTheRedemptionBack()
        {
            using (PointsServerFixture.Start())
            {
                string redemptionId = Redeem("M1001", 1200).transactionInformation.transactionReferenceCode;

                var result = Cancel("M1001", redemptionId, 1200);

                Assert.Equal(Engine.Code(ErrorFields.SUCCESS), result.status.StatusCode);
                // A cancel gets its own RV reference, separate from the RD number of the
                // redemption it reverses, and puts the full 1200 back to reach 5000.
                Assert.Equal("RV1", result.transactionInformation.transactionReferenceCode);
                Assert.Equal("5000", Balance("M1001"));
            }
        }

        [Fact]
        public void ReturnGivesPartOfTheRedemptionBack()
        {
            using (PointsServerFixture.Start())
            {
                string redemptionId = Redeem("M1001", 1200).transactionInformation.transactionReferenceCode;
                var options = new ReturnPointsSearchOptions
                {
                    participantIdentity = Engine.Member("M1001"),
                    returnDetails = new ReturnDetails
                    {
                        returnInformation = new ReturnInformation { pointAmount = 200, originalTransactionReferenceCode = redemptionId },
                        returnOrderInformation = new OrderInformation { originalOrderId = "ORD-1", currentOrderId = "RET-1" }
                    }
                };

                var result = Engine.Call((adapter, data) => adapter.ReturnPoints(data), options);

                Assert.Equal(Engine.Code(ErrorFields.SUCCESS), result.status.StatusCode);
                Assert.Equal("RV1", result.transactionInformation.transactionReferenceCode);
                // The balance is 3800 after the redemption and 4000 once 200 of the 1200 come
                // back.
                Assert.Equal("4000", Balance("M1001"));

                // Order information is optional.
                options.returnDetails.returnOrderInformation = null;
                // The same 1200-point redemption is returned against a second time. The 400
                // returned in total is still within what was redeemed, and the reference counter
                // moves on to RV2.
                result = Engine.Call((adapter, data) => adapter.ReturnPoints(data), options);

                Assert.Equal("RV2", result.transactionInformation.transactionReferenceCode);
                Assert.Equal("4200", Balance("M1001"));
            }
        }

        [Fact]
        public void RedeemingMoreThanTheBalanceIsAFail()
        {
            using (PointsServerFixture.Start())
            {
                var result = Redeem("M1002", 251);

                Assert.Equal(Engine.Code(ErrorFields.FAIL), result.status.StatusCode);
                Assert.Equal("1005|Not enough points: the balance is 250", result.status.DisplayMessage);
                // A refused redemption returns no transaction information and leaves the balance
                // at 250, one point short of the amount asked for.
                Assert.Null(result.transactionInformation);
                Assert.Equal("250", Balance("M1002"));
            }
        }

        [Fact]
        public void CancellingAnUnknownRedemptionIsAFail()
        {
            using (PointsServerFixture.Start())
            {
                var result = Cancel("M1001", "RD404", 10);

                Assert.Equal(Engine.Code(ErrorFields.FAIL), result.status.StatusCode);
                // RD404 was never issued in this server run, so the cancel is refused.
                Assert.Equal("1006|No such redemption for this member", result.status.DisplayMessage);
            }
        }

        [Fact]
        public void ReversingMoreThanWasRedeemedIsAFail()
        {
            using (PointsServerFixture.Start())
            {
                string redemptionId = Redeem("M1001", 100).transactionInformation.transactionReferenceCode;

                var result = Cancel("M1001", redemptionId, 101);

                Assert.Equal(Engine.Code(ErrorFields.FAIL), result.status.StatusCode);
                // Only the code before the pipe is checked here, so the wording after it can
                // change without breaking the test.
                Assert.StartsWith("1007|", result.status.DisplayMessage);
                // The 100-point redemption stays in place: 5000 minus 100 gives 4900, and the
                // refused 101-point cancel puts nothing back.
                Assert.Equal("4900", Balance("M1001"));
            }
        }
    }
}

/*
 * Checks the three read operations of the points adapter against a local points server: account
 * info, demographics and point balance. Each test starts the server in a using block, calls the
 * adapter through Engine.Call with a member built by Engine.Member, and checks the status code and
 * the participant fields that come back. The failure cases are a member the server does not know,
 * a server that refuses the key, and no server at all, and each must come back as a FAIL status
 * rather than an exception.
 */
using System.Linq;
using MarsFramework;
using Xunit;

namespace DALSALOR.Tests
{
    /// <summary>
    /// Putting these tests in the same xUnit collection as RedeemTests makes them run one after
    /// another instead of in parallel, since they all start the same server.
    /// </summary>
    [Collection("points server")]
    public class LookupTests
    {
        [Fact]
        public void AccountInfoReturnsTheParticipant()
        {
            using (PointsServerFixture.Start())
            {
                var result = Engine.Call((adapter, data) => adapter.AccountInfo(data), Engine.Member("M1001"));

                Assert.Equal(Engine.Code(ErrorFields.SUCCESS), result.status.StatusCode);
                var participant = result.participant;
                Assert.Equal("M1001", participant.participantIdentity.accountIdentifier);
                // The balance comes back as a string and the conversion rate as a decimal, so each
                // is compared with a value of its own type.
                Assert.Equal("5000", participant.pointBalance.pointBalance);
                Assert.Equal(0.01m, participant.pointBalance.pointConversionRate);
                var contact = participant.contactInformation.contactInformation;
                Assert.Equal("Ada Lovelace", contact.contactName.firstName + " " + contact.contactName.lastName);
                // Single fails the test unless the contact has exactly one address, and the same
                // holds for the phone numbers below.
                var address = contact.addresses.Single();
                // Joining the four address fields with a pipe checks them in one assertion, and a
                // mismatch shows all four values at once.
                Assert.Equal("12 Engine Row|London|N1 9GU|LDN", string.Join("|", address.addressLine1, address.city, address.postalCode, address.stateProvince));
                Assert.Equal("5550100", contact.contactNumbers.Single().phoneNumber);
                Assert.Equal("ada@example.com", contact.emailAddress);
                Assert.True(participant.participantConfigurations.allowLogin && participant.participantConfigurations.allowRedemption);
                Assert.False(participant.participantConfigurations.anonymousParticipant || participant.participantConfigurations.accountSuspended);
            }
        }

        [Fact]
        public void DemographicsReturnsNameAddressAndContacts()
        {
            using (PointsServerFixture.Start())
            {
                var result = Engine.Call((adapter, data) => adapter.Demographics(data), Engine.Member("M1002"));

                Assert.Equal(Engine.Code(ErrorFields.SUCCESS), result.status.StatusCode);
                var contact = result.participant.contactInformation.contactInformation;
                Assert.Equal("Grace Hopper", contact.contactName.firstName + " " + contact.contactName.lastName);
                Assert.Equal("Arlington", contact.addresses.Single().city);
                Assert.Equal("5550123", contact.contactNumbers.Single().phoneNumber);
                Assert.Equal("grace@example.com", contact.emailAddress);
            }
        }

        [Fact]
        public void PointBalanceReturnsBalanceAndRate()
        {
            using (PointsServerFixture.Start())
            {
                var result = Engine.Call((adapter, data) => adapter.PointBalance(data), Engine.Member("M1002"));

                Assert.Equal(Engine.Code(ErrorFields.SUCCESS), result.status.StatusCode);
                Assert.Equal("250", result.participant.pointBalance.pointBalance);
                Assert.Equal(0.02m, result.participant.pointBalance.pointConversionRate);
            }
        }

        [Fact]
        public void AnUnknownMemberIsAFailWithTheServersCodeAndMessage()
        {
            using (PointsServerFixture.Start())
            {
                var result = Engine.Call((adapter, data) => adapter.AccountInfo(data), Engine.Member("M9999"));

                Assert.Equal(Engine.Code(ErrorFields.FAIL), result.status.StatusCode);
                // The display message holds the server's numeric code and its text joined by a
                // pipe, and a failed lookup returns no participant.
                Assert.Equal("1003|Member not found", result.status.DisplayMessage);
                Assert.Null(result.participant);
            }
        }

        [Fact]
        public void ARefusedKeyIsAFail()
        {
            // Starting the server with a different key makes it refuse the credentials the adapter
            // sends, which it reports as code 1001.
            using (PointsServerFixture.Start("another-key"))
            {
                var result = Engine.Call((adapter, data) => adapter.PointBalance(data), Engine.Member("M1001"));

                Assert.Equal(Engine.Code(ErrorFields.FAIL), result.status.StatusCode);
                Assert.Equal("1001|Unknown key or secret", result.status.DisplayMessage);
            }
        }

        [Fact]
        public void AnUnreachableServerIsAFail()
        {
            // No fixture is started here, so there is no server to reach. Only the status code is
            // checked because the message depends on the connection failure.
            var result = Engine.Call((adapter, data) => adapter.Demographics(data), Engine.Member("M1001"));

            Assert.Equal(Engine.Code(ErrorFields.FAIL), result.status.StatusCode);
        }
    }
}

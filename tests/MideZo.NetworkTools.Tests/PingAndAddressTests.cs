/*
 * Tests PingClient against the loopback address and a name with an extra command appended. It also
 * tests that IPAddressDetective returns one of the addresses this machine's network interfaces
 * report.
 */
using System.Linq;
using System.Net.NetworkInformation;
using Crestron.SimplSharp;
using Xunit;

namespace MideZo.NetworkTools.Tests
{
    public class PingAndAddressTests
    {
        [Fact]
        public void Ping_answers_for_the_loopback_address()
        {
            Assert.True(PingClient.Ping("127.0.0.1"));
        }

        [Fact]
        public void Ping_refuses_a_name_with_a_forbidden_character()
        {
            // The ";reboot" suffix must make Ping return false rather than being passed on.
            Assert.False(PingClient.Ping("127.0.0.1;reboot"));
        }

        [Fact]
        public void GetIpAddress_gives_an_address_of_this_machine()
        {
            // Collects every unicast address of every local interface to compare against.
            string[] own = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address.ToString()).ToArray();

            IPAddress address = IPAddressDetective.GetIpAddress(EthernetAdapterType.EthernetLANAdapter);

            // IPAddress.None would mean no address was found for the LAN adapter.
            Assert.NotEqual(IPAddress.None, address);
            Assert.Contains(address.ToString(), own);
        }
    }
}

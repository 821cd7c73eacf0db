using Crestron.SimplSharp;

namespace MideZo.NetworkTools
{
    public class IPAddressDectective
    {
        public static IPAddress GetIpAddress(EthernetAdapterType paramAdapter)
        {
            // The adapter enum value is cast to short because the lookup takes the adapter as a
            // number.
            string ipaddr = CrestronEthernetHelper.GetEthernetParameter(CrestronEthernetHelper.ETHERNET_PARAMETER_TO_GET.GET_CURRENT_IP_ADDRESS, (short)paramAdapter);

            // An empty result yields IPAddress.None instead of a parse error.
            return string.IsNullOrEmpty(ipaddr) ? IPAddress.None : IPAddress.Parse(ipaddr);
        }
    }
}

using Crestron.SimplSharp;

namespace MideZo.NetworkTools
{
    public class IPAddressDetective
    {
        public static IPAddress GetIpAddress(EthernetAdapterType paramAdapter)
        {
            // The lookup takes the id of the adapter of that type.
            string ipaddr = CrestronEthernetHelper.GetEthernetParameter(CrestronEthernetHelper.ETHERNET_PARAMETER_TO_GET.GET_CURRENT_IP_ADDRESS, CrestronEthernetHelper.GetAdapterdIdForSpecifiedAdapterType(paramAdapter));

            // An empty result yields IPAddress.None instead of a parse error.
            return string.IsNullOrEmpty(ipaddr) ? IPAddress.None : IPAddress.Parse(ipaddr);
        }
    }
}

/*
 * Keeps one ActionExecutor per address and port in a process-wide singleton. Each executor is
 * created on first request with its target stored but not connected. Callers get the singleton
 * from Instance(), look up a client by host name or address, and connect the returned executor
 * themselves.
 */
using System;
using System.Collections.Generic;
using Crestron.SimplSharp;

internal sealed class AppHost
{
	private static readonly AppHost instance = new AppHost();
	
    private SortedList<long, ActionExecutor> clients = new SortedList<long, ActionExecutor>();
	
	private AppHost()
	{
	}

	public static AppHost Instance()
	{
		return instance;
	}
	
	public ActionExecutor GetClient(string host)
	{
		return this.GetClient(host, 9777);
	}

    public ActionExecutor GetClient(string host, int port)
    {
        // A machine name is looked up; its first IPv4 address is used.
        var address = IPAddress.Parse(Array.Find(System.Net.Dns.GetHostAddresses(host), a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToString());

        return this.GetClient(address, port);
    }
	
	public ActionExecutor GetClient(IPAddress ip, int port)
	{
		// The key puts the address's four bytes, read as an int in platform byte order, above the
		// port. Ports up to 65535 stay within the low 16 bits, so each address and port pair gets
		// its own key.
		var address = BitConverter.ToInt32(ip.GetAddressBytes(), 0);
		long key = (long)address << 16;
		key += port;
		
		if (this.clients.Keys.Contains(key))
		{
			return this.clients[key];
		}            

		var udpClient = new ActionExecutor();
		
		udpClient.SetPort(port);
		udpClient.SetAddress(ip);
	
		this.clients.Add(key, udpClient);
		return udpClient;
	}
	
	public ActionExecutor GetActiveClient()
	{
        // Values are ordered by key, so this returns the entry with the smallest key, not the one
        // added most recently.
        if (this.clients.Count > 0)                
			return this.clients.Values[0];
		
        throw new System.ApplicationException("There is no active EventClient");
	}
}

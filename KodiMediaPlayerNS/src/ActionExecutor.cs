/*
 * Sends commands to a media player over UDP through an event-client session. OpenConnection stores
 * the address, port and session id, enables a UDPServer, sends a hello and starts a 29-second
 * heartbeat. Each public Send method builds a payload byte array and hands it to SendPacket, which
 * splits it into chunks of at most 992 bytes and puts a header from CreateHeader in front of each
 * chunk. StartWatchdog arms a one-shot timer whose callback stops both timers and disables the
 * server under a mutex, and OpenConnection runs that same teardown before it reconnects. A Send
 * call made before a connection is open returns false.
 */
using System;
using Crestron.SimplSharp;                          				// For Basic SIMPL# Classes
using Crestron.SimplSharp.CrestronSockets;
using KodiMediaPlayerNS;

internal sealed partial class ActionExecutor
{

    private const int DEFAULT_PORT = 9777;
    private const int MAX_PACKET_SIZE = 1024;
    /// <summary>
    /// The first PACKET_HEADER_SIZE bytes of each MAX_PACKET_SIZE datagram hold the header, which
    /// leaves 992 bytes of payload per chunk.
    /// </summary>
    private const int PACKET_HEADER_SIZE = 32;

    /// <summary>
    /// Serializes teardown in WatchdogTimerCallback, which can run from a timer thread.
    /// </summary>
    private CMutex mutex = new CMutex();
	/// <summary>
	/// Copied into bytes 18 to 21 of every header; the connect overloads that take no id pass the
	/// current millisecond-of-second, a value from 0 to 999.
	/// </summary>
	private uint uniqueId;
	private UDPServer udpServer;
	private CTimer heartbeatTimer;           // Repeating heartbeat (29 second intervals)
	private CTimer watchdogTimer;              // One-shot watchdog that closes the connection after 3 seconds
	/// <summary>
	/// Set through SetPort and SetAddress before ConnectDefault is called, and overwritten by
	/// OpenConnection.
	/// </summary>
	private int port;
	private IPAddress ip;
	private IPEndPoint remoteEnd;

	public ActionExecutor()
	{
	}

	public int GetPort()
	{
		return port;
	}

	public void SetPort(int value)
	{
		port = value;
	}

	public IPAddress GetAddress()
	{
		return ip;
	}

	public void SetAddress(IPAddress value)
	{
		ip = value;
	}

	public IPEndPoint GetEndPoint()
	{
		return remoteEnd;
	}

	private void SetEndPoint(IPEndPoint value)
	{
		remoteEnd = value;
	}

	/// <summary>
	/// Connects to the stored address. A port of 0, which is the initial value, is replaced by
	/// DEFAULT_PORT and kept.
	/// </summary>
	public bool ConnectDefault()
	{
		if (this.GetPort() == 0)
			this.SetPort(DEFAULT_PORT);
		
		return this.OpenConnection(this.GetAddress(), this.GetPort(), (uint)DateTime.Now.TimeOfDay.Milliseconds);
	}

    public bool ConnectTo(string address)
    {
        return this.ConnectTo(address, DEFAULT_PORT);
    }

    public bool ConnectTo(string address, int port)
    {
        return this.ConnectTo(address, port, (uint)DateTime.Now.TimeOfDay.Milliseconds);
    }

	/// <summary>
	/// IPAddress.Parse throws on malformed text, and because it runs outside OpenConnection's try,
	/// the exception reaches the caller.
	/// </summary>
	public bool ConnectTo(string address, int port, uint uniqueId)
	{
		return this.OpenConnection(IPAddress.Parse(address), port, uniqueId);
	}

    public bool OpenConnection(IPAddress ip, int port, uint uniqueId)
    {
        try
        {
            // A pending watchdog is cancelled first so that it cannot fire later and close the
            // connection being opened here.
            if (this.watchdogTimer != null)
            {
                this.watchdogTimer.Stop();
                this.watchdogTimer = null;
            }
            // An earlier server is torn down synchronously, using the watchdog's own teardown,
            // before its fields are overwritten.
            if (this.udpServer != null)
                this.WatchdogTimerCallback(null);

            this.SetAddress(ip);
            this.SetPort(port);
            this.uniqueId = uniqueId;
            this.SetEndPoint(new IPEndPoint(ip, port));

            this.udpServer = new UDPServer();

            // Hello and heartbeat go out only after the server is enabled. If enabling fails, the
            // method returns false with no timer started, but the new address, port and id stay
            // stored.
            if (this.udpServer.EnableUDPServer(ip, port) == SocketErrorCodes.SOCKET_OK)
            {
                this.SendHello("Crestron");
                // First fires after 29000 ms and then every 29000 ms; the callback skips the ping
                // once IsConnected is false.
                this.heartbeatTimer = new CTimer(this.HeartbeatTimerCallback, null, 29000, 29000);
                return true;
            }
            return false;
        }
        catch
        {
            // Any exception from building or enabling the socket is reported only as false.
            return false;
        }
    }
	
	
    private void HeartbeatTimerCallback(object o)
    {
        if (this.IsConnected())
            this.SendHeartbeat();
    }

    public bool IsConnected()
    {
        if (this.udpServer == null)
            return false;

        // Depends only on the server's reported status, and is false once teardown has set
        // udpServer to null.
        return (this.udpServer.ServerStatus == SocketStatus.SOCKET_STATUS_CONNECTED);
    }

    public void StartWatchdog()
    {
        // One-shot timer of 3000 ms. Unless OpenConnection cancels it first, it closes the
        // connection when it fires.
        this.watchdogTimer = new CTimer(WatchdogTimerCallback, 3000);
    }

    private void WatchdogTimerCallback(object o)
    {
        try
        {
            this.mutex.WaitForMutex();

            // Clearing the watchdog here also covers the case where teardown is reached from
            // OpenConnection rather than from the timer.
            if (this.watchdogTimer != null)
            {
                this.watchdogTimer.Stop();
                this.watchdogTimer = null;
            }

            if (this.heartbeatTimer != null)
                this.heartbeatTimer.Stop();

            if (this.udpServer != null)
            {
                // After this, the executor can only be used again through OpenConnection, which
                // creates a new UDPServer.
                this.udpServer.DisableUDPServer();
                this.udpServer = null;
            }
        }
        catch { }
        finally
        {
            // Released in finally so that an exception during teardown does not leave the mutex
            // held for the next caller.
            this.mutex.ReleaseMutex();
        }
    }
	
	/// <summary>
	/// Builds a 32-byte header with multi-byte fields in big-endian order; bytes 22 to 31 are left
	/// zero.
	/// </summary>
	private byte[] CreateHeader(PacketType packetType, 
								int maxPacketCount, 
								int packetCount, 
								int packetSize)
	{
		var header = new byte[PACKET_HEADER_SIZE];
		
		// Standard XBMC Eventclient packet header
		header[0] = (byte)'X';
		header[1] = (byte)'B';
		header[2] = (byte)'M';
		header[3] = (byte)'C';
		
		header[4] = 2;
		header[5] = 0;
		
		// Packet type
		if (packetCount == 1) {
			// Only chunk 1 carries the caller's packet type; later chunks of a split payload get
			// the fixed type bytes in the else branch.
			header[6] = (byte)(((int)packetType & 0xFF00) >> 8);
			header[7] = (byte)((int)packetType & 0xFF);
		} else {
			header[6] = 0;
			header[7] = 8;
		}
		
		// Packet number
		header[8] = (byte)((packetCount & 0xFF000000L) >> 24);
		header[9] = (byte)((packetCount & 0x00FF0000) >> 16);
		header[10] = (byte)((packetCount & 0x0000FF00) >> 8);
		header[11] = (byte)(packetCount & 0x000000FF);
		
		// Packet count
		header[12] = (byte)((maxPacketCount & 0xFF000000L) >> 24);
		header[13] = (byte)((maxPacketCount & 0x00FF0000) >> 16);
		header[14] = (byte)((maxPacketCount & 0x0000FF00) >> 8);
		header[15] = (byte)(maxPacketCount & 0x000000FF);
		
		// Payload size
		header[16] = (byte)((packetSize & 0xFF00) >> 8);
		// The payload size fills two bytes; for example, a full chunk of 992 = 0x03E0 is written
		// as 0x03 then 0xE0.
		header[17] = (byte)(packetSize & 0xFF);
		
		// Unique ID
		header[18] = (byte)(((int)(this.uniqueId & 0xFF000000L)) >> 24);
		header[19] = (byte)((this.uniqueId & 0x00FF0000) >> 16);
		header[20] = (byte)((this.uniqueId & 0x0000FF00) >> 8);
		header[21] = (byte)(this.uniqueId & 0x000000FF);
		return header;
	}
	
	private bool SendPacket(PacketType packetType, byte[] p)
	{
		bool success = true;
		
		try
		{	
			// One datagram per 992 bytes, plus one. For example, a 2000-byte payload gives
			// 2000/992+1 = 3 datagrams carrying 992, 992 and 16 bytes, and an empty payload gives
			// a single 32-byte datagram with only a header.
			var maxPacketCount = p.Length / (MAX_PACKET_SIZE - PACKET_HEADER_SIZE) + 1;
			int bytesLeft = p.Length;
			var totalBytesSent = 0;
			
			var packetCount = 1;
			while (packetCount <= maxPacketCount)
			{
				int pSize;
				
				if (bytesLeft > (MAX_PACKET_SIZE - PACKET_HEADER_SIZE))
				{
					pSize = MAX_PACKET_SIZE - PACKET_HEADER_SIZE;
					bytesLeft -= pSize;
				}
				else
				{
					pSize = bytesLeft;
					bytesLeft = 0;
				}
				
				// Build packet with header
				var header = this.CreateHeader(packetType, maxPacketCount, packetCount, pSize);
				// The buffer is always 1024 bytes, but only the header plus pSize bytes of it are
				// passed to SendData.
				var packet = new byte[MAX_PACKET_SIZE];
				Array.Copy(header, 0, packet, 0, header.Length); // header @ packet[0:32]
				Array.Copy(p, totalBytesSent, packet, header.Length, pSize);
				
				// Send packet
				SocketErrorCodes result = this.udpServer.SendData(packet, header.Length + pSize, this.GetEndPoint());
				
				// The first failed datagram stops the loop; chunks already sent stay sent.
				if (result != SocketErrorCodes.SOCKET_OK)
				{
					success = false;
					break;
				}
				
				totalBytesSent += pSize;
				++packetCount;
			}
		}
		catch
		{
			// Exceptions also yield false, including the one raised when udpServer is null because
			// no connection is open.
			success = false;
		}
	
		return success;
	}

    public bool SendHeartbeat()
    {
        // An empty payload becomes one ping datagram that holds only a header.
        var buf = new byte[0];

        return this.SendPacket(PacketType.PT_PING, buf);
    }

	public bool SendHello(string name)
	{
		var iconType = IconType.ICON_NONE;
		byte[] iconData = new byte[0];
		
		// Data:   Name(string) + 0x00 + IconType(byte) + 2 zero bytes
		//       + 8 reserved bytes + IconData
		var buf = new byte[name.Length + 12 + iconData.Length];
		var pos = 0;
		
		// Each char is narrowed to its low byte. The buffer is name.Length+12 bytes, so "Crestron"
		// gives 8+12 = 20.
		for (var i = 0; i < name.Length; ++i) {
			buf[pos++] = (byte)name[i];
		}
		
		buf[pos++] = 0x00;
		
		buf[pos++] = (byte)iconType;
		
		buf[pos++] = 0x00;
		buf[pos++] = 0x00;
		
		for (var i = 0; i < 8; ++i) {
			buf[pos++] = 0x00;
		}
		
		// iconData is empty here, so this copy moves nothing.
		Array.Copy(iconData, 0, buf, name.Length + 12, iconData.Length);
		
		return this.SendPacket(PacketType.PT_HELO, buf);
	}
	
	public bool SendTitledNotification(string title, string message)
	{
		var iconType = IconType.ICON_NONE;
		byte[] iconData = new byte[0];
		
		// Data:   Title(string) + 0x00 + Message(string) + 0x00 + IconType(byte) 
		//       + 4 reserved bytes + IconData
		var buf = new byte[title.Length + message.Length + 7 + iconData.Length];
		var pos = 0;
		
		// For example, "Hi" and "Done" give 2+4+7 = 13 bytes: two terminators, the icon type and
		// four reserved bytes make up the 7.
		for (var i = 0; i < title.Length; ++i) {
			buf[pos++] = (byte)title[i];
		}
		
		buf[pos++] = 0x00;
		
		for (var i = 0; i < message.Length; ++i) {
			buf[pos++] = (byte)message[i];
		}
		
		buf[pos++] = 0x00;
		
		buf[pos++] = (byte)iconType;
		
		for (var i = 0; i < 4; ++i) {
			buf[pos++] = 0x00;
		}
		
		Array.Copy(iconData, 0, buf, title.Length + message.Length + 7, iconData.Length);
		
		return this.SendPacket(PacketType.PT_NOTIFICATION, buf);
	}
	
	private bool SendButton(string button, ushort code, string map, ButtonFlagsType flags, short amount)
	{
		// A non-empty name takes priority over the numeric code: the name flag is forced on and
		// the code is sent as 0.
		if (button.Length > 0) {
			if ((flags & ButtonFlagsType.BTN_USE_NAME) == 0)
				flags |= ButtonFlagsType.BTN_USE_NAME;
			
			code = 0;
		} else {
			button = "";
		}
		
		// A positive amount sets the amount flag automatically; an amount of zero or less leaves
		// the flags as given.
		if (amount > 0 && (flags & ButtonFlagsType.BTN_USE_AMOUNT) == 0)
			flags |= ButtonFlagsType.BTN_USE_AMOUNT;
		
		// When neither direction flag is given, the event is sent as a press.
		if ((flags & ButtonFlagsType.BTN_DOWN) == 0 && (flags & ButtonFlagsType.BTN_UP) == 0) {
			flags |= ButtonFlagsType.BTN_DOWN;
		}
		
		// Data: ButtonCode(word) + Flags(word) + Amount(word) + DeviceMap + 0x00 + Button Name + 0x00
		var buf = new byte[button.Length + map.Length + 8];
		// For example, map "R1" and button "play" give 4+2+8 = 14 bytes: six for the three words
		// and two terminators.
		var bufPos = 0;
		
		buf[bufPos++] = (byte)((code & 0xFF00) >> 8);
		buf[bufPos++] = (byte)(code & 0xFF);
		
		buf[bufPos++] = (byte)(((int)flags & 0xFF00) >> 8);
		buf[bufPos++] = (byte)((int)flags & 0xFF);
		
		// A negative amount is written in two's complement, so -1 becomes 0xFF 0xFF.
		buf[bufPos++] = (byte)((amount & 0xFF00) >> 8);
		buf[bufPos++] = (byte)(amount & 0xFF);
		
		for (var i = 0; i < map.Length; ++i) {
			buf[bufPos++] = (byte)map[i];
		}
		
		buf[bufPos++] = 0x00;
		
		for (var i = 0; i < button.Length; ++i) {
			buf[bufPos++] = (byte)button[i];
		}
		
		buf[bufPos++] = 0x00;
		
		return this.SendPacket(PacketType.PT_BUTTON, buf);
	}
	
	public bool SendNamedButton(string button, string map, ButtonFlagsType flags, short amount)
	{
		return this.SendButton(button, 0, map, flags, amount);
	}
	
	public bool SendNamedButtonDefault(string button, string map, ButtonFlagsType flags)
	{
		return this.SendButton(button, 0, map, flags, 0);
	}

    public bool SendCodedButton(ushort code, string map, ButtonFlagsType flags, short amount)
    {
        return this.SendButton("", code, map, flags, amount);
    }

    public bool SendCodedButtonDefault(ushort code, string map, ButtonFlagsType flags)
    {
        return this.SendButton("", code, map, flags, 0);
    }

    public bool SendButtonCode(ushort code, ButtonFlagsType flags, short amount)
    {
        return this.SendButton("", code, "", flags, amount);
    }

    public bool SendButtonCodeDefault(ushort code, ButtonFlagsType flags)
    {
        return this.SendButton("", code, "", flags, 0);
    }

    /// <summary>
    /// Sends a release with no name, code 0 and only the up flag, so SendButton does not add the
    /// down flag.
    /// </summary>
    public bool SendUpButton()
    {
        return this.SendButton("", 0, "", ButtonFlagsType.BTN_UP, 0);
    }
	
	/// <summary>
	/// A hello with no payload, unlike SendHello(string), which sends the name and icon fields.
	/// </summary>
	public bool SendHello()
	{
		var buf = new byte[0];
		
		return this.SendPacket(PacketType.PT_HELO, buf);
	}
	
	public bool SendMouseEvent(ushort x, ushort y, MouseFlagsType flags)
	{
		var buf = new byte[9];
		var bufPos = 0;
		
		// One flags byte comes first, then x and y as big-endian words in bytes 1 to 4.
		buf[bufPos++] = (byte)flags;

        buf[bufPos++] = (byte)((x & 0xFF00) >> 8);
		buf[bufPos++] = (byte)(x & 0xFF);
		
		buf[bufPos++] = (byte)((y & 0xFF00) >> 8);
		buf[bufPos++] = (byte)(y & 0xFF);
		
		return this.SendPacket(PacketType.PT_MOUSE, buf);
	}
	
	public bool SendMouseMove(ushort x, ushort y)
	{
		return this.SendMouseEvent(x, y, MouseFlagsType.MS_ABSOLUTE);
	}
	
	public bool SendLog(LogTypeEnum level, string message)
	{
		// A level byte, the message bytes and a terminator, so "Quit" gives 1+4+1 = 6 bytes.
		var buf = new byte[message.Length + 2];
		var bufPos = 0;
		
		buf[bufPos++] = (byte)level;
		
		for (var i = 0; i < message.Length; ++i) {
			buf[bufPos++] = (byte)message[i];
		}
		
		buf[bufPos++] = 0x00;
		
		return this.SendPacket(PacketType.PT_LOG, buf);
	}
	
	public bool SendAction(ActionType type, string message)
	{
		// Same layout as SendLog with the action type as the first byte; for example, "Quit" gives
		// 6 bytes.
		var buf = new byte[message.Length + 2];
		var bufPos = 0;
		
		buf[bufPos++] = (byte)type;
		
		for (var i = 0; i < message.Length; ++i) {
			buf[bufPos++] = (byte)message[i];
		}
		
		buf[bufPos++] = 0x00;
		
		return this.SendPacket(PacketType.PT_ACTION, buf);
	}
	
	public bool SendDefaultAction(string message)
	{
		return this.SendAction(ActionType.ACTION_EXECBUILTIN, message);
	}
}

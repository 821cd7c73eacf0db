/// <summary>
/// The event server's packet types and the public teardown.
/// </summary>
internal sealed partial class ActionExecutor
{
	/// <summary>
	/// Packet types of Kodi's event-server protocol (header bytes 6-7).
	/// </summary>
	private enum PacketType
	{
		PT_HELO = 0x01,
		PT_BYE = 0x02,
		PT_BUTTON = 0x03,
		PT_MOUSE = 0x04,
		PT_PING = 0x05,
		PT_NOTIFICATION = 0x07,
		PT_LOG = 0x09,
		PT_ACTION = 0x0A
	}

	/// <summary>
	/// Stops the heartbeat and closes the socket, like the watchdog does.
	/// </summary>
	public void Disconnect()
	{
		this.WatchdogTimerCallback(null);
	}
}

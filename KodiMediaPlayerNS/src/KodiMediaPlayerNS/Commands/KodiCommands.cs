/*
 * Defines three commands whose Execute runs a single action: a blocking pause, a press and release
 * of a named button through the event-server executor, or an addon launch through the Kodi client.
 * They share no state, and each reads only the settings given to it by property or constructor
 * before Execute.
 */
using System;
using Crestron.SimplSharp;
using KodiSimplSharp.Methods;
using Newtonsoft.Json;

namespace KodiMediaPlayerNS.Commands
{
	public class CrestronSleepCommand : ICommand
	{
		private int _DelayInMS;

		public CrestronSleepCommand(int delay)
		{
			this.DelayInMS = delay;
		}

		public int DelayInMS
		{
			get
			{
				return this._DelayInMS;
			}
			set
			{
				this._DelayInMS = value;
			}
		}

		public void Execute()
		{
			CrestronEnvironment.Sleep(this.DelayInMS);
		}
	}

	public class KodiEventServerButton : ICommand
	{
		private ActionExecutor executor;
		private string ButtonNameField;

		public string ButtonName
		{
			get
			{
				return this.ButtonNameField;
			}
			set
			{
				this.ButtonNameField = value;
			}
		}
		
		public void Execute()
		{
			// On the first call the executor comes from the application host's active client, and
			// later calls keep using that same executor.
			if (this.executor == null)
				this.executor = AppHost.Instance().GetActiveClient();

			if (string.IsNullOrEmpty(ButtonName))
				throw new ArgumentOutOfRangeException("ButtonName is empty or null");
			
			// A full press is a down event, a 50 ms pause, then an up event, each sent under "R1"
			// with the no-repeat flag.
			this.executor.SendNamedButton(this.ButtonName, "R1", ButtonFlagsType.BTN_DOWN | ButtonFlagsType.BTN_NO_REPEAT, 0);
			CrestronEnvironment.Sleep(50);
			this.executor.SendNamedButton(this.ButtonName, "R1", ButtonFlagsType.BTN_UP | ButtonFlagsType.BTN_NO_REPEAT, 0);
		}
	}

	public class KodiJsonAddonCommand : ICommand
	{
		private KodiSimplSharp.KodiClient client;
		private string AddonIDField;
		private string[] ParametersField;
		private bool WaitField;

		public KodiJsonAddonCommand(KodiSimplSharp.KodiClient client)
		{
			this.client = client;
		}

		public string AddonID
		{
			get
			{
				return this.AddonIDField;
			}
			set
			{
				this.AddonIDField = value;
			}
		}

		public string[] Parameters
		{
			get
			{
				return this.ParametersField;
			}
			set
			{
				this.ParametersField = value;
			}
		}
		public bool Wait
		{
			get
			{
				return this.WaitField;
			}
			set
			{
				this.WaitField = value;
			}
		}

		public void Execute()
		{
			// With no client or no addon interface the command returns without doing anything or
			// raising an error.
			if (this.client == null)
				return;
			if (this.client.Addons == null)
				return;
			
			this.client.Addons.ExecuteAddon(AddonID, Parameters, Wait);
		}
	}
}

// Stand-in for the Crestron SDK's touch-panel host API (namespaces Crestron.CRPC, .Common, .MediaPlayer):
// plain types with the members this project calls; there is no panel host here.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Crestron.CRPC
{
    public static class CrpcService
    {
        /// <summary>Runs method(args) on a pool thread a moment later, i.e. after the current call has answered.</summary>
        public static void AddPostProcessing(Delegate method, params object[] args)
        {
            Task.Delay(50).ContinueWith(t => method.DynamicInvoke(args));
        }
    }
}

namespace Crestron.CRPC.Common
{
    /// <summary>
    /// Nothing in this stub reads these attributes, so the Guid and the member names are stored and
    /// have no effect here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CrpcObjectAttribute : Attribute
    {
        public CrpcObjectAttribute(string guid) { Guid = guid; }
        public string Guid { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Event)]
    public class CrpcMemberAttribute : Attribute
    {
        public CrpcMemberAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }
}

namespace Crestron.CRPC.MediaPlayer
{
    public interface IMenu { }

    public interface IMediaPlayer { }

    public delegate void MediaPlayerCrpcEventHandler<T>(object sender, T args);

    public class MenuItem
    {
        public string L1;
        public string L2;
        public string URL;
    }

    public class MenuStatusMsg
    {
        public string text;
        public int timeoutSec;
        public string userInputRequired;
        public string initialUserInput;
        public bool show;
        public string[] textForItems;
        public bool localExit;
    }

    public class MenuBusy
    {
        public bool on;
        public int timeoutSec;
    }

    public class MenuUpdateEventArgs : EventArgs
    {
        public MenuUpdateEventArgs(int item, int count) { Item = item; Count = count; }
        public int Item { get; private set; }
        public int Count { get; private set; }
    }

    public class MenuClearEventArgs : EventArgs { }

    public class MenuBusyEventArgs : EventArgs
    {
        public MenuBusyEventArgs(bool on, int timeoutSec) { On = on; TimeoutSec = timeoutSec; }
        public bool On { get; private set; }
        public int TimeoutSec { get; private set; }
    }

    public class MenuStateChangedEventArgs : EventArgs
    {
        /// <summary>Copies the changes: the caller clears its dictionary right after raising.</summary>
        public MenuStateChangedEventArgs(Dictionary<string, object> changes) { Changes = new Dictionary<string, object>(changes); }
        public Dictionary<string, object> Changes { get; private set; }
    }

    public class MenuStatusMsgEventArgs : EventArgs
    {
        public MenuStatusMsgEventArgs(string text, int timeoutSec, string userInputRequired, string initialUserInput,
            bool show, string[] textForItems, bool localExit)
        {
            Text = text; TimeoutSec = timeoutSec; UserInputRequired = userInputRequired; InitialUserInput = initialUserInput;
            Show = show; TextForItems = textForItems; LocalExit = localExit;
        }
        public string Text { get; private set; }
        public int TimeoutSec { get; private set; }
        public string UserInputRequired { get; private set; }
        public string InitialUserInput { get; private set; }
        public bool Show { get; private set; }
        public string[] TextForItems { get; private set; }
        public bool LocalExit { get; private set; }
    }
}

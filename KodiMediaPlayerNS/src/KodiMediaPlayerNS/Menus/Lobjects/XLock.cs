using System;
using System.Threading;

namespace KodiMediaPlayerNS.Menus.Lobjects
{
    /// <summary>
    /// A lock token for XLock.
    /// </summary>
    public sealed class XLockObject
    {
    }

    /// <summary>
    /// Holds an XLockObject from construction until Dispose. The lock is re-entrant, so a thread
    /// that holds it may take it again.
    /// </summary>
    public sealed class XLock : IDisposable
    {
        private readonly XLockObject lockObject;

        public XLock(XLockObject lockObject)
        {
            this.lockObject = lockObject;
            Monitor.Enter(lockObject);
        }

        public void Dispose()
        {
            Monitor.Exit(lockObject);
        }
    }
}

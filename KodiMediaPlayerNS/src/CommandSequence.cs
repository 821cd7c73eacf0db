/*
 * Collects commands with per-step millisecond delays in two parallel lists, kept aligned under one
 * lock, then runs them in insertion order and sleeps after each step whose delay is positive.
 */
using System.Collections.Generic;
using Crestron.SimplSharp;
using KodiMediaPlayerNS;

internal sealed class CommandSequence : ICommand
{
    #region ICommand Members

    private IList<ICommand> Elements;
    private IList<int> Delay;
    private CCriticalSection lock_ = new CCriticalSection();

    public CommandSequence()
    {
    }

    public void Add(ICommand command)
    {
        this.AddWithDelay(command, 0);
    }

    public void AddWithDelay(ICommand command, uint delaymSeconds)
    {
        lock_.Enter();
        if (Elements == null)
        {
            Elements = new List<ICommand>();
            Delay = new List<int>();
        }
        Elements.Add(command);
        // The cast turns delays above int.MaxValue negative, so the delay > 0 check skips them.
        Delay.Add((int)delaymSeconds);
        lock_.Leave();
    }

    public void Execute()
    {
        // The lock is held for the whole run, sleeps included, so AddWithDelay blocks until the
        // sequence finishes.
        lock_.Enter();
        // Running before any Add throws, since Elements is still null; the lock is released
        // whether or not a command throws.
        try
        {
            for (int i = 0; i < Elements.Count; i++)
            {
                Elements[i].Execute();
                var delay = Delay[i];
                if (delay > 0)
                {
                    CrestronEnvironment.Sleep(delay);
                }
            }
        }
        finally
        {
            lock_.Leave();
        }
    }
    #endregion
}

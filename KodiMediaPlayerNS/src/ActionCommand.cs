/*
 * Holds an action type and a string parameter and, when executed, sends them through an executor
 * taken lazily from the application host's active client on its first run.
 */
using System;
using KodiMediaPlayerNS;

internal sealed class ActionCommand : ICommand
{
    private ActionExecutor _executor;
    private ActionType _actionType;
    private string _parameter;

    public ActionType GetActionType()
    {
        return _actionType;
    }

    public void SetActionType(ActionType value)
    {
        _actionType = value;
    }

    public string GetParameter()
    {
        return _parameter;
    }

    public void SetParameter(string value)
    {
        _parameter = value;
    }

    public void Execute()
    {
        if (_executor == null)
        {
            _executor = AppHost.Instance().GetActiveClient();
        }
        if (String.IsNullOrEmpty(GetParameter()))
        {
            throw new ArgumentOutOfRangeException("Parameter1 is empty or null");
        }
        // Zero counts as unset; either check throws before anything is sent, though the executor
        // may already have been fetched.
        if (GetActionType() == 0)
        {
            throw new ArgumentOutOfRangeException("ActionType is empty or null");
        }
        _executor.SendAction(GetActionType(), GetParameter());
    }
}

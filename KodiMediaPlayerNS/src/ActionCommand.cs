using System;
using KodiMediaPlayerNS;

/// <summary>
/// Sends one button press of a given action type with a string parameter.
/// </summary>
internal sealed class ActionCommand : ICommand
{
    private ActionExecutor _input;
    private ActionType _actionType;
    private string _type;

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
        return _type;
    }

    public void SetParameter(string value)
    {
        _type = value;
    }

    public void Execute()
    {
        if (_input == null)
        {
            // The executor is created lazily on the first Execute and then reused.
            _input = AppHost.Instance().GetActiveClient();
        }
        if (String.IsNullOrEmpty(GetParameter()))
        {
            throw new ArgumentOutOfRangeException("Parameter1 is empty or null");
        }
        // Type value 0 counts as unset and is rejected before sending.
        if (GetActionType() == 0)
        {
            throw new ArgumentOutOfRangeException("ActionType is empty or null");
        }
        _input.SendAction(GetActionType(), GetParameter());
    }
}

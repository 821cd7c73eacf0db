/*
 * Event arguments that carry one integer code, readable and replaceable after construction.
 */
using System;

internal sealed class CodeEventArgs : EventArgs
{
  private int code;

  public CodeEventArgs(int code)
  {
    this.SetCode(code);
  }

  public int GetCode()
  {
    return code;
  }

  public void SetCode(int value)
  {
    code = value;
  }
}

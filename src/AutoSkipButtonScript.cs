/*
 * Turns a press on the auto or skip button into VNManager's matching mode call, but only on
 * release and only if that mode was not already active when the press began.
 */
using UnityEngine;

public class AutoSkipButtonScript : MonoBehaviour {

    private bool m_canExecuteFunction;

    [SerializeField]
    private ButtonName m_WhatButtonIsThis;
    private enum ButtonName { AutoNext, Skip };

    public void OnButtonDown()
    {
        // Armed on every press, then disarmed when this button's own mode is already running, so
        // releasing it does nothing.
        m_canExecuteFunction = true;

        if (VNManager.Instance.GetInputMode == VNManager.VNManagerInputMode.AUTO_MODE && m_WhatButtonIsThis == ButtonName.AutoNext)
        { m_canExecuteFunction = false; }
        else if (VNManager.Instance.GetInputMode == VNManager.VNManagerInputMode.SKIP_MODE && m_WhatButtonIsThis == ButtonName.Skip)
        { m_canExecuteFunction = false; }
    }

    public void OnButtonUp()
    {
        if (m_canExecuteFunction) { ForceExecuteFunction(); }
    }

    private void ForceExecuteFunction()
    {
        switch (m_WhatButtonIsThis)
        {
            case ButtonName.AutoNext: 
                VNManager.Instance.AutoMode();
                break;
            case ButtonName.Skip:
                VNManager.Instance.SkipMode();
                break;
        }
    }
}

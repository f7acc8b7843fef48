/*
 * Writes a debug line to the Unity log that names the calling method, lists its argument values
 * and adds an optional message, all prefixed with the frame number. Calls are compiled out unless
 * DEBUG_LOG is defined.
 */
using System.Diagnostics;
using UnityEngine;

public static class DebugUtils
{
    [Conditional("DEBUG_LOG")]
    public static void DebugLog(int traceFrame, string infoStr, Object obj, params object[] funcParams)
    {
        var st = new StackTrace();

        // traceFrame picks the stack frame to report: 0 is DebugLog itself and 1 is its direct
        // caller.
        StackFrame sf = st.GetFrame(traceFrame);

        var method = sf.GetMethod();
        string callerName = method.DeclaringType.Name + "." + method.Name;

        if (funcParams.Length > 0)
        {
            string strBracket = "(";

            for (int i = 0; i < funcParams.Length; ++i)
            {
                object param = funcParams[i];

                // Non-null arguments print through ToString, and null ones print as real null.
                if (param != null)
                {
                    strBracket += param.ToString();
                }
                else if (ReferenceEquals(param, null))
                {
                    strBracket += "real null";
                }
                else
                {
                    strBracket += "fake null (" + param.GetType() + ")";
                }

                if (i < funcParams.Length - 1)
                {
                    strBracket += ", ";
                }
            }

            strBracket += ")";

            if (infoStr != string.Empty)
            {
                infoStr = strBracket + ": " + infoStr;
            }
            else
            {
                infoStr = strBracket;
            }
        }
        else
        {
            if (infoStr != string.Empty)
            {
                infoStr = "(): " + infoStr;
            }
            else
            {
                infoStr = "()";
            }
        }

        // Example: frame 120, caller Player.Jump, arguments 3 and null, and message landed give #
        // 120 # Player.Jump(3, real null): landed.
        infoStr = "# " + Time.frameCount + " # " + callerName + infoStr;

        UnityEngine.Debug.Log(infoStr, obj);
    }
}

/*
 * A component whose Update calls InputMonitor each frame, and InputMonitor has an empty body.
 */
using UnityEngine;

public class GeneralDebuggery : MonoBehaviour
{
    void Start()
    {
    }

    void InputMonitor()
    {
    }

    void Update()
    {
        InputMonitor();
    }
}

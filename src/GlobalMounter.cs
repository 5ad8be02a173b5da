/*
 * Declares a singleton component whose Init override does nothing.
 */
using UnityEngine;

public class GlobalMounter : SingleFramework<GlobalMounter>
{
    public override void Init()
    {
        
    }

}

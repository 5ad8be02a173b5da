/*
 * Declares a singleton component with an empty Init override.
 */
using UnityEngine;

public class MainEntrance : SingleFramework<MainEntrance>
{
    public override void Init()
    {
        
    }

}

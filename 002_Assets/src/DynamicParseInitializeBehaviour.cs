using UnityEngine;
using Parse;

/// <summary>
/// Wrapper around the base Parse initialize behaviour
/// </summary>
public class DynamicParseInitializeBehaviour : ParseInitializeBehaviour
{
    //---------------------------------------------------------------
    public override void Awake() 
    {
        ParseConfig pc = PlatformConstants.GetConfig<ParseConfig> ();

        // workaround to let us set our own ID from a config
        if (pc != null)
        {
            applicationID = pc.ApplicationKey;
            dotnetKey = pc.DotNetKey;
        }

        base.Awake ();
    }

    //---------------------------------------------------------------
    void Start() 
    {
        
    }
}

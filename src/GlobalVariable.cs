/*
 * Holds static globals: a fixed save version, an update address, a persisted page index, a counter
 * and shared name-keyed registries.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalVariable
{
    public static string SAVEVERSION
    {
        get { return "1.2"; }
    }
    public static string URL = "http://203.0.113.10/update.html";
    public static int IndexOfPager
    {
        get
        {
            string index = SingleFramework<C_PlayerPrefs>.Instance.GetString("idx");
            // A missing or empty stored value means page 0.
            if (string.IsNullOrEmpty(index))
            {
                return 0;
            }
            else
            {
                // Stored text that is not an integer makes Convert.ToInt32 throw FormatException.
                return System.Convert.ToInt32(SingleFramework<C_PlayerPrefs>.Instance.GetString("idx"));
            }
        }
        set
        {
            // Saved as decimal text so that the getter can parse it back.
            SingleFramework<C_PlayerPrefs>.Instance.SetString("idx", value.ToString());
        }
    }

    public static int OVERCOUNTER = 1;
    public static Dictionary<string, MyTrackabler> dicsHero = new Dictionary<string, MyTrackabler>();
    public static Dictionary<string,MyAI> dicAIs = new Dictionary<string, MyAI>();
}

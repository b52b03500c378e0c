using UnityEngine;

public class Localization
{
    public static string Translate(string inString)
    {
        return inString; //Just return the string
    }

}

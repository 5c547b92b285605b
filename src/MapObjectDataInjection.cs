/*
 * Base for map objects that save settings as a string. By default it returns empty data, ignores
 * input and lists no clips.
 */
using System;
using UnityEngine;

public class MapObjectDataInjection : MonoBehaviour
{
    public virtual string GetData()
    {
        return String.Empty;
    }

    public virtual void SetData(string dataString)
    {
    }

    public virtual string[] GetClips()
    {
        return new string[0];
    }
}

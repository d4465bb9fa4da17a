using UnityEngine;

/// <summary>
/// Readme asset: its comment shows in a help box, its description below it.
/// </summary>
public class ReadmeBE2 : ScriptableObject
{
    public string comment;
    public string description;
}

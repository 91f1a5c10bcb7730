/*
 * Serializable base for every component and quad config; the loader keys its dictionaries by name
 * and builds file paths from fileName.
 */
using UnityEngine;
using TeldaLin;

namespace TeldaLin {
[System.Serializable]
public class IConfig
{
    [SerializeField] public int version = 4;
    [SerializeField] public string name = "";
    [SerializeField] private string fileName = "";
    [SerializeField] public string description = "";
    [SerializeField] private bool buildIn = false;

    public void SetFileName(string file)
    {
        fileName = file;
    }

    public string GetFileName()
    {
        return fileName;
    }

    /// <summary>
    /// buildIn has no setter, so only serialized data can mark a config as built in.
    /// </summary>
    public bool isBuildIn()
    {
        return buildIn;
    }
};

} // namespace TeldaLin

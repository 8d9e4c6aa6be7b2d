using UnityEngine;

/// <summary>
/// Serializable so Unity can show and save it as a nested field.
/// </summary>
[System.Serializable]
public class LevelData
{
    public float SpawnRate = 1f;
    public int RequiredPigeons;
    public int MaxPigeonsOnScreen;
    public float PigeonSpeed;
    public float PigeonSpeedVariance = 0;

    public float PigeonTemper;
    public float PigeonTemperVariance = 0;
    
    public int Boss;

    // A copy, so a level can change its values without changing the shared table entry.
    public LevelData Clone()
    {
        return (LevelData)MemberwiseClone();
    }
}

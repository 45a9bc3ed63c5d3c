/// <summary>
/// Where an enemy starts: on a random intersection, or on the given tile, which must be one.
/// </summary>
[System.Serializable]
public class SDEnemy
{
    public bool randomPosition;
    public int startPosX;
    public int startPosY;
}

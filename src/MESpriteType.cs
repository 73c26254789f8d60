/// <summary>
/// Sprite kinds: SPRITE is 0 and MOVIECLIP follows as 1.
/// </summary>
public enum MESpriteType
{
    SPRITE = 0,
    MOVIECLIP
}

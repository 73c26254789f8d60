/// <summary>
/// Three avatar animation states with explicit values 0, 1 and 2.
/// </summary>
public enum AVATAR_ANIMS_t
{
    IDLE = 0,
    HAPPY = 1,
    SAD = 2
}

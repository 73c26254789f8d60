public enum ContactType
{
    /// <summary>
    /// EMPTY is the default, meaning no contact.
    /// </summary>
    EMPTY,
    GROUND,    
    WALL,
};

public enum CONTROLLER_STATE_t
{
    INACTIVE,
    IDLE,
    RUNNING,
    ROLLING,
    JUMPING,
    WALLJUMPING,
    FALLING,
    SLIDING,
    WALLSLIDING
}

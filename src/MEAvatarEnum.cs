/*
 * Avatar enums for sex, colourable parts, body parts and a loading-state sequence.
 */
using UnityEngine;

public enum MEAvatarSex
{
    /// <summary>
    /// MEAVAT_MAN starts at 1, so MEAVAT_WOMAN is 2 and the default value 0 matches no member.
    /// </summary>
    MEAVAT_MAN = 1,
    MEAVAT_WOMAN
};

public enum MEAvatarColorParts
{
    MEAVAT_COLOR_SKIN = 0,
    MEAVAT_COLOR_EYES,
    MEAVAT_COLOR_HAIR,
    MEAVAT_COLOR_BEARD
};

public enum MEAvatarParts
{
    MEAVAT_HAT = 0,
    MEAVAT_HAIR,
    MEAVAT_HEADACCESSORY,
    MEAVAT_EYES,
    MEAVAT_NOSE,
    MEAVAT_BEARD,
    MEAVAT_MOUTH,
    MEAVAT_HEAD,
    MEAVAT_BODY,
    MEAVAT_LEGS,
    MEAVAT_NECKLACE,
    MEAVAT_ROBE
}

public enum MEAvatarCState
{
    MEAVATC_NOSTART = 0,
    MEAVATC_WAITINGAVATLOAD,
    MEAVATC_LOADED,
    MEAVATC_WAITINGEDITLOAD,
    MEAVATC_EDITLOADED,
    MEAVATC_ERROR,
}

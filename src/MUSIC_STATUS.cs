/*
 * Music playback states; with no access modifier, the enum is internal.
 */
using UnityEngine;

enum MUSIC_STATUS { Stop, Play, Pause}

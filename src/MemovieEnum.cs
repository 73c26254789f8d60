/*
 * Movie states and errors; the error default 0 is FILENOTFOUND, not NOERROR.
 */
using UnityEngine;


public enum MEMovieStatus
{
    EMPTY = 0,
    LOADING,
    READY,
    PLAYING,
    PAUSED,
    STOPPED,
    FINISHED,
    ERROR
}

public enum MEMovieError
{
    FILENOTFOUND = 0,
    ERRORATPLAY,
    NOERROR
}

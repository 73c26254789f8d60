/*
 * Four states of an HTTP request: none, loading, done or error.
 */
using UnityEngine;

public enum MEHTTP_STATE_t { NONE, LOADING, DONE, ERROR}

/// <summary>
/// Three element states, with DISABLED first and so the default value 0.
/// </summary>
public enum ELEMENT_STATE_t { DISABLED, ENABLED, LOCKED}

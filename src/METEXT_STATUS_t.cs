/// <summary>
/// Text loading states, from EMPTY through READY to several failure kinds.
/// </summary>
public enum METEXT_STATUS_t{ EMPTY, LOADING, READY, NOFILE, XMLERROR, BADIDS, UNKNOW}

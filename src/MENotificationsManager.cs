/// <summary>
/// Notification status steps from NEW to TOKENSENT, plus error codes.
/// </summary>
public enum MENotificationStatus { NEW, REGISTERED, SENDINGTOKEN, TOKENSENT, ERROR }
public enum MENotificationsError { UNKNOW, SERVICE_UNAVAILABLE, NOTOKEN, CANNOT_REGISTER, DUPLICATE_ENTRY }

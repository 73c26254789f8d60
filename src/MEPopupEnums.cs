/*
 * Popup kinds and states use distinct power-of-two flag bits, so values can be combined with
 * bitwise OR.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[Flags]
public enum MEPopupType { Alert = 0x01, Confirm = 0x02, Transition = 0x04, Notif = 0x08, Load = 0x10 };

[Flags]
public enum MEPopupState { Init = 0x01, Waiting = 0x02, FadeIn = 0x04, Showing = 0x08, FadeOut = 0x10, Closing = 0x20 };

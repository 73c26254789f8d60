/*
 * A serializable choice of in-app purchase value: money or a game object.
 */
using System;
using UnityEngine;

[Serializable]
public enum MEInAppBuyValue { MEINAPP_MONEY, MEINAPP_GAMEOBJECT}

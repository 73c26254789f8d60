/*
 * Android device form factor: phone or tablet, with PHONE as the default 0.
 */
using UnityEngine;

public enum typeAndroidDevice {PHONE, TABLET}

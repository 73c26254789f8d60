/*
 * Language choices, with AUTO first so it is the default value 0.
 */
using UnityEngine;
public enum LANGUAGES { AUTO, FR, EN, DE, ES }

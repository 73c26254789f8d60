/*
 * Eleven modifier kinds, from TEXT to NUMERIC_VALUE, valued 0 to 10 by position.
 */
using System.Xml.Serialization;
using UnityEngine;

public enum MODIFIER_TYPE_t
{
	TEXT,
	ENABLE,
	DISABLE,
	LOCKED,
	TEXTURE,
	LIST_VALUES,
	LIST_SELECTION_VALUES,
	ONGUI,
    ACTIVE,
    STYLE,
    NUMERIC_VALUE
}

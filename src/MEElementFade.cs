/*
 * Fade directions for an element, with NONE as the default value 0.
 */
using UnityEngine;
using System.Xml.Serialization;

public enum MEElementFade {
	NONE,
	LEFT,
	TOP,
	RIGHT,
	BOTTOM
};

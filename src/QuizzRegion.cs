/*
 * Serializable pairing of a FranceRegion with its background texture and presentation sounds.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class QuizzRegion
{
	public FranceRegion region;
	public Texture background;
	public List<AudioClip> presentationSound;

	public QuizzRegion(FranceRegion a_region)
	{
		region = a_region;
	}
}

using UnityEngine;

/// <summary>
/// A region of the map with its own texture and the background it is drawn on.
/// </summary>
public class Region
{
    public FranceRegion id;
    public Texture regionTexture;
    public Texture bgTexture;

    public Region(FranceRegion a_id, Texture a_regionTexture, Texture a_bgTexture)
    {
        id = a_id;
        regionTexture = a_regionTexture;
        bgTexture = a_bgTexture;
    }
}

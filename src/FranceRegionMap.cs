/*
 * Keeps the selected region as a static index into the FranceRegion enum, and serves textures,
 * names and saving around it. Start builds a list of display names and one Region record per enum
 * value; each record pairs the region's texture with either the overseas or the mainland
 * background. The getters look the current index up in that record list, so they return null until
 * Start has run. The index can be set from an enum value, a step, a scrolling select box or the
 * saved profile. The two calibrate methods convert between enum indices and the compact index that
 * getCurrentRegionName uses into m_listRegionString.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FranceRegionMap : MonoBehaviour
{
    /// <summary>
    /// Set to the most recent instance whose Start has run; null before that.
    /// </summary>
    public static FranceRegionMap m_instance = null;

    /// <summary>
    /// Static, so every instance shares one selection and it outlives any single instance. It holds
    /// a FranceRegion value cast to int.
    /// </summary>
    public static int m_current_region = 0;

    private List<string> m_listRegionString = null;
    /// <summary>
    /// One Region per FranceRegion value, in enum order. Lookups search it linearly by id.
    /// </summary>
    private List<Region> m_listRegionTexture = null;
    Texture domTomBg;
    Texture franceBg;
    void Start()
    {
        init();
    }

    private void init()
    {
        m_instance = this;
        m_current_region = 0;
        // init de la liste des régions
        m_listRegionString = new List<string>();
        // Holds 23 names. Index 9 is the single entry getCurrentRegionName uses for every overseas
        // selection; all other lookups go through the compact index from
        // getCurrentRegionCalibrate.
        m_listRegionString.Add("Alsace");
        m_listRegionString.Add("Aquitaine");
        m_listRegionString.Add("Auvergne");
        m_listRegionString.Add("Bourgogne");
        m_listRegionString.Add("Bretagne");
        m_listRegionString.Add("Centre");
        m_listRegionString.Add("Champagne-Ardenne");
        m_listRegionString.Add("Corse");
        m_listRegionString.Add("Franche-Comté");
        m_listRegionString.Add("Collectivités d'outre-mer");
        m_listRegionString.Add("Île-de-France");
        m_listRegionString.Add("Languedoc-Roussillon");
        m_listRegionString.Add("Limousin");
        m_listRegionString.Add("Lorraine");
        m_listRegionString.Add("Midi-Pyrénées");
        m_listRegionString.Add("Nord-Pas-De-Calais");
        m_listRegionString.Add("Basse-Normandie");
        m_listRegionString.Add("Haute-Normandie");
        m_listRegionString.Add("Pays de la Loire");
        m_listRegionString.Add("Picardie");
        m_listRegionString.Add("Poitou-Charentes");
        m_listRegionString.Add("PACA");
        m_listRegionString.Add("Rhône-Alpes");

        // Each background is loaded once and shared by all Region records. Resources.Load yields
        // null for a missing asset, and the as-cast keeps it null.
        domTomBg = Resources.Load("Textures/regions/domtom", typeof(Texture)) as Texture;
        franceBg = Resources.Load("Textures/regions/france", typeof(Texture)) as Texture;
        // init de la liste des regions et textures
        m_listRegionTexture = new List<Region>();
        // The asset path is the lowercased enum name: REGION_GUYANE loads
        // Textures/regions/region_guyane. A missing asset gives a Region with a null texture
        // rather than an error.
        foreach (FranceRegion r in Enum.GetValues(typeof(FranceRegion)))
        {
            // These five values get the overseas background; every other value gets the mainland
            // one.
            if (r == FranceRegion.REGION_GUADELOUPE ||
                r == FranceRegion.REGION_GUYANE ||
                r == FranceRegion.REGION_MARTINIQUE ||
                r == FranceRegion.REGION_MAYOTTE ||
                r == FranceRegion.REGION_REUNION)
            {
                Texture texture = Resources.Load("Textures/regions/" + r.ToString().ToLower(), typeof(Texture)) as Texture;
                m_listRegionTexture.Add(new Region(r, texture, domTomBg));
            }
            else
            {
                Texture texture = Resources.Load("Textures/regions/" + r.ToString().ToLower(), typeof(Texture)) as Texture;
                m_listRegionTexture.Add(new Region(r, texture, franceBg));
            }

            
        }
    }


    public Texture getCurrentRegionTexture()
    {
        // Returns null before init has run or when no record matches the current index.
        if (m_listRegionTexture != null)
        {
            foreach (Region reg in m_listRegionTexture)
            {
                if ((int)reg.id == m_current_region)
                {
                    return reg.regionTexture;
                }
                
            }
        }
        return null;
    }

    public Texture getCurrentBgTexture()
    {
        if (m_listRegionTexture != null)
        {
            foreach (Region reg in m_listRegionTexture)
            {
                if ((int)reg.id == m_current_region)
                {
                    return reg.bgTexture;
                }
            }
        }
        return null;
    }

    
    public Texture getMetropoleBgTexture()
    {
        return franceBg;
    }

    /// <summary>
    /// Returns the selected region's own texture, not a background, and only when the selection is
    /// not one of the five overseas values. An overseas selection gives null.
    /// </summary>
    public Texture getCurrentMetropoleBgTexture()
    {
        if (m_listRegionTexture != null && !isDomTomSelected())
        {
            foreach (Region reg in m_listRegionTexture)
            {
                if ((int)reg.id == m_current_region)
                {
                    return reg.regionTexture;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Checks the raw index against the same five values that init pairs with the overseas
    /// background.
    /// </summary>
    public bool isDomTomSelected()
    {
        return m_current_region == (int)FranceRegion.REGION_GUADELOUPE || m_current_region == (int)FranceRegion.REGION_GUYANE || m_current_region == (int)FranceRegion.REGION_MARTINIQUE || m_current_region == (int)FranceRegion.REGION_MAYOTTE || m_current_region == (int)FranceRegion.REGION_REUNION;
    }


    /// <summary>
    /// The counterpart of getCurrentMetropoleBgTexture: it returns the region texture only for an
    /// overseas selection, otherwise null.
    /// </summary>
    public Texture getCurrentDomTomBgTexture()
    {
        if (m_listRegionTexture != null)
        {
            if(isDomTomSelected())
            {
                foreach (Region reg in m_listRegionTexture)
                {
                    if ((int)reg.id == m_current_region)
                    {
                        return reg.regionTexture;
                    }

                }
            }
        }
        return null;
    }

    public Texture getDomTomBgTexture()
    {
        return domTomBg;
    }

    /// <summary>
    /// Adds a_pas, then clamps the result to 0..REGION_RHONE_ALPES, so a step past either end stops
    /// there. For example, at 0 with a_pas -1 the index stays 0.
    /// </summary>
    public void changeRegion(int a_pas)
    {
        m_current_region += a_pas;
        if (m_current_region < 0)
        {
            m_current_region = 0;
        }
        if (m_current_region > (int)FranceRegion.REGION_RHONE_ALPES)
        {
            m_current_region = (int)FranceRegion.REGION_RHONE_ALPES;
        }
    }
	
	/// <summary>
	/// Returns the internal list itself, so a caller's changes affect later name lookups. Returns
	/// null before init.
	/// </summary>
	public List<string> getListOfRegion()
	{
		return m_listRegionString;	
	}
	
	public int getCurrentRegion()
	{
		return m_current_region;	
	}

    /// <summary>
    /// Converts an enum index to the compact index with a stepped offset: 26 and above subtract 4,
    /// 17 to 25 subtract 3, 11 to 16 subtract 1, and 0 to 10 stay as they are. For example, 20
    /// becomes 17. setCurrentRegionCalibrate applies the reverse mapping.
    /// </summary>
    public int getCurrentRegionCalibrate()
    {
        int returnValue = m_current_region;
        if (returnValue >= 26)
            returnValue -= 4;
        else if (returnValue >= 17)
            returnValue -= 3;
        else if (returnValue >= 11)
            returnValue -= 1;
        return returnValue;
    }

    /// <summary>
    /// Uses the real selected index of the first SCROLLING_SELECTBOX on this object's MEPage
    /// directly as the enum index. If there is no such element, the selection is unchanged.
    /// </summary>
    public void setCurrentRegion()
    {
        // pour chaque GUI
        List<MEGUIElement> l_elementsList = gameObject.GetComponent<MEPage>().m_elementsList;
        foreach (MEGUIElement l_element in l_elementsList)
            if (l_element.type == ELEMENT_TYPE_t.SCROLLING_SELECTBOX)
            {
                m_current_region = l_element.getRealSelectedIndexOnComboBox();
                break;
            }
    }

    /// <summary>
    /// Reads the select box as setCurrentRegion does, then adds the reverse offset: 22 and above
    /// add 4, 14 to 21 add 3, 10 to 13 add 1. For example, box index 17 becomes 20, which
    /// getCurrentRegionCalibrate maps back to 17.
    /// </summary>
    public void setCurrentRegionCalibrate()
    {
        // pour chaque GUI
        List<MEGUIElement> l_elementsList = gameObject.GetComponent<MEPage>().m_elementsList;
        foreach (MEGUIElement l_element in l_elementsList)
            if (l_element.type == ELEMENT_TYPE_t.SCROLLING_SELECTBOX)
            {
                m_current_region = l_element.getRealSelectedIndexOnComboBox();
                break;
            }
        if (m_current_region >= 22)
            m_current_region += 4;
        else if (m_current_region >= 14)
            m_current_region += 3;
        else if (m_current_region >= 10)
            m_current_region += 1;
    }

	
	public string getCurrentRegionName()
	{
		// Any overseas selection shows the name at index 9; otherwise the calibrated index is
		// used. An out-of-range index returns an empty string instead of throwing.
		int l_index = isDomTomSelected() ? 9 : getCurrentRegionCalibrate();
		if (l_index >= 0 && l_index < m_listRegionString.Count)
		    return m_listRegionString[l_index];
        return string.Empty;
	}
    	
    public void setCurrentRegion(FranceRegion a_region)
    {
        // Accepts any enum value as is, with none of the clamping changeRegion applies.
        m_current_region = (int)a_region;
        MEConsole.Log(((FranceRegion)m_current_region).ToString(),true);
    }

    // save region
    public void SaveRegion()
    {
        // Stores the index as a decimal string; ReloadRegion parses it back and
        // HttpRequests.AddQuestion sends it as region_id.
        MEProfile.Region = m_current_region.ToString();
        MEProfile.Save();
    }

    // save return
    public void SaveRegionReturn(string a_message)
    {
    }

    // save return error
    public void SaveRegionReturnError(string a_error)
    {
    }

    public void ReloadRegion()
    {
        // Guest sessions always restart at index 0 and never read the profile.
        if (Main1000e.m_guestMode)
        {
            m_current_region = 0;
            return;
        }

		if(MEProfile.Region != string.Empty)
		{
        	// int.Parse throws on a non-numeric value. An empty profile value is only logged, and
        	// the current selection is kept.
        	m_current_region = int.Parse(MEProfile.Region);
		}
		else
		{
        	Debug.LogError("Error during reload region");
		}
    }

    public void SetRegion(GameObject a_object)
    {
        // Sends the selection as a FranceRegion to each SetRegion receiver on a_object, such as
        // Background1000e. DontRequireReceiver means there is no error when nothing receives it.
        a_object.SendMessage("SetRegion", (FranceRegion)m_current_region, SendMessageOptions.DontRequireReceiver);
    }

}

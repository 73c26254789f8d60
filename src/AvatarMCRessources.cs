/*
 * Pairs an avatar part, a sex and an optional texture, and gives two static comparers that order
 * values by sex or by part in the enums' underlying order, returning zero on ties.
 */
using UnityEngine;

public struct AvatarMCRessources
{
	public MEAvatarParts m_part;
	public MEAvatarSex m_sex;
	public Texture m_texture;

	public AvatarMCRessources(MEAvatarParts a_part, MEAvatarSex a_sex = MEAvatarSex.MEAVAT_MAN, Texture a_tex = null)
	{
		m_part = a_part;
		m_sex = a_sex;
		m_texture = a_tex;
	}

	public static int SortBySex(AvatarMCRessources x, AvatarMCRessources y)
	{
		if(x.m_sex == y.m_sex)
			return 0;
	
		return x.m_sex > y.m_sex ? 1 : -1;
	}

	public static int SortByPart(AvatarMCRessources x, AvatarMCRessources y)
	{
		if(x.m_part == y.m_part)
			return 0;
		
		return x.m_part > y.m_part ? 1 : -1;
	}
}

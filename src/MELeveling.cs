#if UNITY_EDITOR
using UnityEditor;
#endif

using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MELeveling : MonoBehaviour
{
    public bool             relatif = true;
    public List<int>        levelXpList = new List<int>();
    public string           id = string.Empty;


    public Vector2 GetXpRangeFromLevel(int a_level)
    {
        if (a_level < 1)
            a_level = 1;
        if (relatif)
        {
            int lastXpSum = 0;
            for (int i = 0; i < levelXpList.Count; i++)
            {
                lastXpSum += levelXpList[i];
                if (i + 1 == a_level)
                {
                    if (i + 1 < levelXpList.Count)
                        return new Vector2(lastXpSum, lastXpSum + levelXpList[i + 1]);
                    else
                        return new Vector2(lastXpSum, float.PositiveInfinity);
                }
                else if (i == levelXpList.Count - 1)
                    return new Vector2(lastXpSum, float.PositiveInfinity);
            }
        }
        else
        {
            a_level--;
            if (a_level < levelXpList.Count)
            {
                if (a_level != levelXpList.Count - 1)
                    return new Vector2(levelXpList[a_level], levelXpList[a_level + 1]);
                else
                    return new Vector2(levelXpList[a_level], float.PositiveInfinity);
            }
            else
                return new Vector2(levelXpList[levelXpList.Count - 1], float.PositiveInfinity);
        }
        return Vector2.zero;
    }

    
    public float GetXpMaxFromLevel(int a_level)
    {
        return GetXpRangeFromLevel(a_level).y;
    }
    
    
    public int GetLevelFromXp(int a_xp)
    {
        if (a_xp < 0)
            a_xp = 0;
        if (relatif)
        {
            int sum = 0;
            int i = 0;
            for (i = 0; i < levelXpList.Count; i++)
            {
                sum += levelXpList[i];
                if (sum > a_xp)
                    break;
            }
            return i;
        }
        else
        {
            for (int i = 0; i < levelXpList.Count; i++)
            {
                if (levelXpList[i] > a_xp)
                    return i;
            }
        }
		
		return levelXpList.Count;
    }
    
    
	public int GetMaxXp()
    {
        if (relatif)
        {
            int sum = 0;
            for (int i = 0; i < levelXpList.Count; i++)
            {
                sum += levelXpList[i];
            }
            return sum;
        }
        else
        {
            if (levelXpList.Count > 0)
                return levelXpList[levelXpList.Count - 1];
        }
        return 0;
    }
    
}

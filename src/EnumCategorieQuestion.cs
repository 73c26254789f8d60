/*
 * Defines the question categories and the French display label for each one.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnumCategorieQuestion : MonoBehaviour
{
    public enum CATEGORIES_QUESTION_t
    {
        MUSIQUE,
        HISTOIRE,
        GEOGRAPHIE,
        SCIENCES,
        CINEMA,
        LITTERATURE,
        ARTS,
        SCIENCES_HUMAINES,
        ARCHITECTURE,
        NATURE,
		SPORTS,
        POLITIQUE,
        ECONOMIE,
    }

    /// <summary>
    /// Labels are added in the enum's declaration order, so a category's int value indexes its
    /// label: (int)CINEMA is 4, which gives "Cinéma". A new category needs its label inserted at
    /// the same position.
    /// </summary>
    public static List<string> ToStringList()
    {
        List<string> l_list = new List<string>();
        l_list.Add("Musique");
        l_list.Add("Histoire");
        l_list.Add("Géographie");
        l_list.Add("Sciences");
        l_list.Add("Cinéma");
        l_list.Add("Littérature");
        l_list.Add("Arts");
        l_list.Add("Sciences humaines");
        l_list.Add("Architecture");
        l_list.Add("Nature");
		l_list.Add("Sports");
        l_list.Add("Politique");
        l_list.Add("Economie");
        return l_list;
    }	

}

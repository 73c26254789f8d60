using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drop-down list: a button showing the choice; clicking it opens the items below it, each as tall
/// as the button. Picking an item selects it, closes the list and runs the actions.
/// </summary>
public class MEComboBox
{
    /// <summary>
    /// True while the list is open.
    /// </summary>
    public bool isClickedComboButton = false;

    private int m_selectedItemIndex = 0;
    private List<MEAction> m_actions = new List<MEAction>();

    public int List(Rect a_rect, GUIContent a_buttonContent, GUIContent[] a_listContent, GUIStyle a_listStyle)
    {
        if (GUI.Button(a_rect, a_buttonContent, GUI.skin.button))
        {
            isClickedComboButton = !isClickedComboButton;
        }

        if (isClickedComboButton)
        {
            GUI.Box(new Rect(a_rect.x, a_rect.yMax, a_rect.width, a_rect.height * a_listContent.Length), string.Empty);
            for (int l_i = 0; l_i < a_listContent.Length; l_i++)
            {
                Rect l_itemRect = new Rect(a_rect.x, a_rect.yMax + l_i * a_rect.height, a_rect.width, a_rect.height);
                if (GUI.Button(l_itemRect, a_listContent[l_i], a_listStyle))
                {
                    m_selectedItemIndex = l_i;
                    isClickedComboButton = false;
                    foreach (MEAction l_action in m_actions)
                    {
                        l_action.ExecuteMethod();
                    }
                    break;
                }
            }
        }

        return m_selectedItemIndex;
    }

    public void SetActions(List<MEAction> a_actions)
    {
        m_actions = a_actions;
    }

    public int GetSelectedItemIndex()
    {
        return m_selectedItemIndex;
    }

    public void SetSelectedItemIndex(int a_index)
    {
        m_selectedItemIndex = a_index;
    }
}

using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class MEUtilities
{
    public static Vector2 GetResolution()
    {
        return new Vector2(Screen.width, Screen.height);
    }

    public static Vector2 GetScreenCenter()
    {
        return GetResolution() / 2f;
    }

    /// <summary>
    /// Maps a rect authored in MEMenu's reference resolution to the screen. Sizes scale by the safe
    /// frame's ratio to the reference. DEFAULT places the rect inside the safe frame; LEFT and RIGHT
    /// keep its scaled distance to that screen edge; STRETCH spans the screen width.
    /// </summary>
    public static Rect ConvertRect(Rect a_rect, Vector2 a_resolution, Rect a_safeFrame, MEGUIAlign a_align)
    {
        float l_ratio = a_safeFrame.width / MEMenu.m_referenceResolution.x;
        Rect l_rect = new Rect(a_safeFrame.x + a_rect.x * l_ratio, a_safeFrame.y + a_rect.y * l_ratio, a_rect.width * l_ratio, a_rect.height * l_ratio);

        switch (a_align)
        {
            case MEGUIAlign.LEFT:
                l_rect.x = a_rect.x * l_ratio;
                break;
            case MEGUIAlign.RIGHT:
                l_rect.x = a_resolution.x - (MEMenu.m_referenceResolution.x - a_rect.x) * l_ratio;
                break;
            case MEGUIAlign.STRETCH:
                l_rect.x = 0f;
                l_rect.width = a_resolution.x;
                break;
        }

        return l_rect;
    }

    /// <summary>
    /// Methods of a_type (public or not, instance), without property accessors; only those
    /// returning a_returnType when it is given; only those a_type declares when a_declaredOnly.
    /// </summary>
    public static List<MethodInfo> GetMethodInfoList(Type a_type, Type a_returnType, bool a_declaredOnly)
    {
        BindingFlags l_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        if (a_declaredOnly)
        {
            l_flags |= BindingFlags.DeclaredOnly;
        }

        List<MethodInfo> l_list = new List<MethodInfo>();
        foreach (MethodInfo l_method in a_type.GetMethods(l_flags))
        {
            if (!l_method.IsSpecialName && (a_returnType == null || l_method.ReturnType == a_returnType))
            {
                l_list.Add(l_method);
            }
        }
        return l_list;
    }
}

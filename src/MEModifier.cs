using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A value an element reads from the game. It is bound either to a method (the inherited
/// component/method, invoked with the parameters) or, when member is set, to a property or field
/// (of component, or static) that is read and that text fields write through SetValue.
/// </summary>
[System.Serializable]
public class MEModifier : MEAction
{
    public MODIFIER_TYPE_t mtype = MODIFIER_TYPE_t.TEXT;

    /// <summary>
    /// PropertyInfo or FieldInfo of the bound member; null when the modifier is bound to a method.
    /// </summary>
    public MemberInfo member;

    public bool m_doNotRepeat = false;

    public MEModifier()
    {
    }

    public MEModifier(MEModifier a_other) : base(a_other)
    {
        mtype = a_other.mtype;
        member = a_other.member;
        m_doNotRepeat = a_other.m_doNotRepeat;
    }

    public bool IsProperty
    {
        get { return member != null; }
    }

    /// <summary>
    /// Writes a_value to the bound property or field, converted to its type.
    /// </summary>
    public void SetValue(string a_value)
    {
        PropertyInfo l_property = member as PropertyInfo;
        if (l_property != null)
        {
            l_property.SetValue(component, Convert.ChangeType(a_value, l_property.PropertyType), null);
        }
        else
        {
            FieldInfo l_field = (FieldInfo)member;
            l_field.SetValue(component, Convert.ChangeType(a_value, l_field.FieldType));
        }
    }

    public object GetObjectValue()
    {
        if (!IsProperty)
        {
            return ExecuteMethod();
        }

        PropertyInfo l_property = member as PropertyInfo;
        if (l_property != null)
        {
            return l_property.GetValue(component, null);
        }
        return ((FieldInfo)member).GetValue(component);
    }

    public string GetStringValue()
    {
        object l_value = GetObjectValue();
        return l_value != null ? l_value.ToString() : string.Empty;
    }

    public bool GetBoolValue()
    {
        return Convert.ToBoolean(GetObjectValue());
    }

    public int GetIntValue()
    {
        return Convert.ToInt32(GetObjectValue());
    }

    public float GetFloatValue()
    {
        return Convert.ToSingle(GetObjectValue());
    }

    public Rect GetRectValue()
    {
        return (Rect)GetObjectValue();
    }

    public GUIStyle GetStyleValue()
    {
        return GetObjectValue() as GUIStyle;
    }

    public List<string> GetListValuesReturned()
    {
        return GetObjectValue() as List<string>;
    }
}

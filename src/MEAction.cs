using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A call bound to a component: method is invoked on component with the parameters added by
/// AddParamValue, in their order. Optional parameters left out take their default values.
/// </summary>
[System.Serializable]
public class MEAction
{
    public Component component;
    public MethodInfo method;

    protected List<object> m_params = new List<object>();

    public MEAction()
    {
    }

    public MEAction(MEAction a_other)
    {
        component = a_other.component;
        method = a_other.method;
        m_params = new List<object>(a_other.m_params);
    }

    /// <summary>
    /// Adds a parameter of type a_type; a value of another type (such as a string read from a
    /// setting) is converted to it.
    /// </summary>
    public void AddParamValue(Type a_type, object a_value)
    {
        if (a_value != null && !a_type.IsInstanceOfType(a_value))
        {
            a_value = Convert.ChangeType(a_value, a_type);
        }
        m_params.Add(a_value);
    }

    public void ResetParams()
    {
        m_params.Clear();
    }

    /// <summary>
    /// Invokes the method and returns its result.
    /// </summary>
    public object ExecuteMethod()
    {
        object[] l_args = new object[method.GetParameters().Length];
        for (int l_i = 0; l_i < l_args.Length; l_i++)
        {
            l_args[l_i] = l_i < m_params.Count ? m_params[l_i] : Type.Missing;
        }
        return method.Invoke(component, l_args);
    }
}

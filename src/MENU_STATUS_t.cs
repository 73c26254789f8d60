using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Representation of the menu status 
/// </summary>
public enum MENU_STATUS_t
{
	/// <summary>
	/// UNKNOW is the first member, so it is the default value of this status.
	/// </summary>
	UNKNOW,
	LOADING,
	ACTIVE,
	DISABLED,
	FADEIN,
	FADEOUT,
    POPUP
}

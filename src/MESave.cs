/*
 * Keeps a list of GameObjects registered for saving; Save does not read this list and always
 * returns false.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Autosave management
/// </summary>
public class MESave : MonoBehaviour
{
	public List<GameObject> m_gameObjects 						= new List<GameObject>();
	
	/// <summary>
	/// Register a gameObject in the save list
	/// </summary>
	public void	Register(GameObject a_object)
	{
		m_gameObjects.Add (a_object);
	}
	
	/// <summary>
	/// Unregister a gameObject out of the save list
	/// </summary>
	public void	Unregister(GameObject a_object)
	{
		// Unregistering an object that is not in the list does nothing; an object added twice by
		// Register is removed one copy per call.
		if (m_gameObjects.Contains(a_object))
		{
			m_gameObjects.Remove (a_object);
		}
	}
	
	public bool Save ()
	{
		return false;
	}
}

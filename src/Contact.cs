/*
 * Holds one contact's collider, ContactType, position and normal, with zeroed vectors by default.
 */
using UnityEngine;

public class Contact {

	public Collider collider = null;
	public ContactType type;

	public Vector3 position = Vector3.zero;
	public Vector3 normal = Vector3.zero;
}

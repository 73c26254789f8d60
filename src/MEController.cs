/*
 * Moves a rigidbody character from keyboard and MEInput.Joystick input each frame and tracks a
 * movement state in m_state, which the other methods share. The collision callbacks classify what
 * the body touches as ground or wall from the contact normal. Update reads that classification to
 * choose drag, jumping, wall jumping and falling. FixedUpdate tints the renderer by state and
 * drops back to IDLE once the body is at rest.
 */
using UnityEngine;
using System.Collections.Generic;

public enum ContactType {
	EMPTY,
	GROUND,
	HEAD,
	WALL
};

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(MEJoystick))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(BoxCollider))]
public class MEController : MonoBehaviour {
	protected	CONTROLLER_STATE_t 		m_state;
	/// <summary>
	/// The last nonzero horizontal input as -1 or 1, kept when the stick returns to 0; it is 0 only
	/// before any input.
	/// </summary>
	protected	int						m_lastInputDirection = 0;
	protected	bool					m_isRolling = false;

	//------------------------------------------------
	// Parametres
	//------------------------------------------------
	public	float							m_speed = 6;
	public	float 							m_mass = 1;
	public	float 							m_groundedInertia;
	public	float 							m_inputDuringFly = 0.5f;
	public	float 							m_flyingInertia = 1f;
	public	float 							m_additionalGravity = 50;

	/// <summary>
	/// Maximum angle in degrees between a contact normal and world up for the contact to count as
	/// ground.
	/// </summary>
	public	float							m_groundMaxAngle = 30;
	public	bool 							m_canJump = true;
	public	float            				m_jumpForce = 4000;
	public	bool 							m_canRoll = true;
	public	float 							m_rollBoost = 2f;
	public	float 							m_boostRatio = 1.2f;
	//------------------------------------------------
	
	public bool IsRolling
	{
		get { return m_isRolling; }
	}

	public bool Grounded
	{
		get { return m_contact.type == ContactType.GROUND; }
	}

	//------------------------------------------------
	// Networking
	//------------------------------------------------
	public	bool									m_network = false;
	//------------------------------------------------

	protected Contact m_contact = new Contact();



	public void Awake() {
		rigidbody.mass = m_mass;
		rigidbody.useGravity = true;
		rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		if (m_network && networkView == null) {
			gameObject.AddComponent<NetworkView>();
		}
		// Bodies on this object's layer no longer collide with each other, including other objects
		// on the same layer.
		Physics.IgnoreLayerCollision(gameObject.layer, gameObject.layer);
	}

	List<ContactPoint> contacts = new List<ContactPoint>();


	public void Update() {
		float speed = m_speed;
		
		//------------------------------------------------
		// IsRolling = 加速
		if (Input.GetKey(KeyCode.LeftControl)) {
			// The XOR flips Z rotation freezing on press and flips it back on release, so rolling
			// frees the rotation only if it was frozen beforehand.
			if (m_isRolling == false) 
				rigidbody.constraints ^= RigidbodyConstraints.FreezeRotationZ;
			m_isRolling = true;	

			speed *= m_rollBoost;
		}
		else if (m_isRolling == true)
		{
			rigidbody.constraints ^= RigidbodyConstraints.FreezeRotationZ;
			rigidbody.transform.rotation = Quaternion.identity;
			m_isRolling = false;
		} else if (Input.GetKey(KeyCode.LeftShift)) {
			// Reached only when not rolling and not on the frame Control is released; with m_speed
			// 6 this gives 7.2, while rolling gives 12.
			speed *= m_boostRatio;
		}
		//------------------------------------------------

		//------------------------------------------------
		// Direction Controlling
		if (MEInput.Joystick != null) {
			Vector3 velocity = Vector3.zero;
			velocity.x += MEInput.Joystick.Direction.x * speed;
			if (MEInput.Joystick.Direction.x != 0) {
				// Only the sign is kept, so an analogue value such as 0.6 gives 1.
				m_lastInputDirection = System.Math.Sign(MEInput.Joystick.Direction.x);
			}

			if (!Grounded && m_state == CONTROLLER_STATE_t.WALLJUMPING) {
				velocity.x *= m_inputDuringFly;
			}
			
			velocity.x  = Mathf.Clamp(velocity.x, -speed, speed);
			
			if (!Grounded) {
				rigidbody.drag = m_flyingInertia;
				rigidbody.AddForce(m_additionalGravity * Vector3.down);
			}
			else {
				// Heavy drag on the ground stops the body soon after input ends; any nonzero input
				// there marks the state RUNNING.
				rigidbody.drag = 20f;
				if (velocity != Vector3.zero) {
					m_state = CONTROLLER_STATE_t.RUNNING;
				}
			}
			
			if (IsRolling == true  && m_state != CONTROLLER_STATE_t.WALLJUMPING && m_state != CONTROLLER_STATE_t.FALLING)
			{
				// Rolling adds the input to the velocity every frame, so the body keeps
				// accelerating until the cap below holds it at plus or minus speed.
				rigidbody.velocity += velocity * 1;
			}
			else 
			{
				// Moves by velocity per second, scaled by the frame's delta time.
				rigidbody.position += velocity * Time.deltaTime;
			}
		}
		//------------------------------------------------

		//------------------------------------------------
		// Speed Limitations
		if (m_state != CONTROLLER_STATE_t.WALLJUMPING)
		{
			Vector3 v = rigidbody.velocity;
			v.x = Mathf.Clamp(rigidbody.velocity.x, -speed, speed);
			rigidbody.velocity = v;
		}
		//------------------------------------------------
		
		//------------------------------------------------
		// Jump
		if (Input.GetButtonDown("Jump")) {
			if (Grounded) {
				rigidbody.AddForce(Vector3.up * m_jumpForce);
				m_state = CONTROLLER_STATE_t.JUMPING;
				// Clearing the contact makes Grounded false at once, so another press cannot jump
				// again until a collision sets ground.
				SetContact(null);
			} else if (m_state == CONTROLLER_STATE_t.WALLSLIDING) {
				// Pushes up, and half as hard along the wall normal, away from the wall: with
				// force 4000 that is 4000 up and 2000 sideways.
				rigidbody.AddForce(Vector3.up * m_jumpForce + m_contact.normal * m_jumpForce / 2);
				SetContact(null);
				m_state = CONTROLLER_STATE_t.WALLJUMPING;
			}
		}
		//------------------------------------------------

		//------------------------------------------------
		// Falling
		if (!Grounded && m_state != CONTROLLER_STATE_t.WALLSLIDING) {
			// Only downward speed beyond 5 units per second counts as falling, so small dips keep
			// the previous state.
			if (rigidbody.velocity.y < -5) {
				m_state = CONTROLLER_STATE_t.FALLING;
			}
		}
		//------------------------------------------------
	}
	
	protected virtual void FixedUpdate () {
		switch (m_state) {
		case CONTROLLER_STATE_t.IDLE :
			renderer.material.color = Color.white;
			break;
		case CONTROLLER_STATE_t.RUNNING :
			renderer.material.color = Color.green;
			break;
		case CONTROLLER_STATE_t.ROLLING :
			renderer.material.color = Color.cyan;
			break;
		case CONTROLLER_STATE_t.WALLSLIDING :
			renderer.material.color = Color.magenta;
			break;
		case CONTROLLER_STATE_t.JUMPING :
			renderer.material.color = Color.yellow;
			break;
		case CONTROLLER_STATE_t.WALLJUMPING :
			renderer.material.color = Color.red;
			break;
		case CONTROLLER_STATE_t.FALLING :
			renderer.material.color = Color.white;
			break;
		default :
			break;
		}
		
		// Handles stopping
		if (rigidbody.velocity == Vector3.zero) {
			m_state = CONTROLLER_STATE_t.IDLE;
		}
	}
	
	public void OnCollisionEnter(Collision a_collision) {
		SetContact(a_collision);
		contacts.AddRange(a_collision.contacts);
	}
	public void OnCollisionStay(Collision a_collision) {
		SetContact(a_collision);
		contacts.AddRange(a_collision.contacts);
	}
	public void OnCollisionExit(Collision a_collision) {
		// Leaving a different collider, such as a wall while standing on the floor, keeps the
		// current contact.
		if (a_collision.collider == m_contact.collider) {
			SetContact(null);
		}
		contacts.Clear();
		contacts.AddRange(a_collision.contacts);
	}

	protected void SetGround(Collider a_collider = null) {
		m_contact.collider = a_collider;
		if (a_collider != null) {
			m_state = CONTROLLER_STATE_t.IDLE;
		}
	}

	protected void SetContact(Collision a_collision) {
		if (a_collision == null) {
			SetGround(null);
			m_contact.type = ContactType.EMPTY;
			return;
		}
		// 傾斜が角度以下なら足場扱い
		// 地面に足が着いているかの判定・方向転換
		foreach (ContactPoint contact in a_collision.contacts) {
			// A flat floor has angle 0 and counts as ground; a vertical wall at 90 does not, with
			// the default limit of 30.
			if (Vector3.Angle(contact.normal, Vector3.up) < m_groundMaxAngle) {
				SetGround(a_collision.collider);
				m_state = CONTROLLER_STATE_t.IDLE;
				m_contact.type = ContactType.GROUND;
				// Position and normal come from the contact point that matched.
				m_contact.position = contact.point;
				m_contact.normal = contact.normal;
			} else if (!Grounded) {
				// 地面に足が着いてない＋壁に当たっている＝＞横スクに切り替え
				m_state = CONTROLLER_STATE_t.WALLSLIDING;
				// The position and normal here come from the collision's first contact point,
				// whichever point was checked; once an earlier point has marked ground, this
				// branch is skipped.
				m_contact.type = ContactType.WALL;
				m_contact.position = a_collision.contacts[0].point;
				m_contact.normal = a_collision.contacts[0].normal;
			}
		}
	}

	public string State {
		get { return "status" + m_state.ToString(); }
	}

	public virtual string GetState() {
		return "state : " + m_state.ToString();
	}

	public void OnDrawGizmos() {
	}
}

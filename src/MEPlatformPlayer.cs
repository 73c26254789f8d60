/*
 * After the base class has tinted the renderer, picks an MEMovieClip animation for the current
 * state and mirrors the sprite to face the last input direction.
 */
using UnityEngine;

[RequireComponent(typeof(MEMovieClip))]
public class MEPlatformPlayer : MEController {
	private	MEMovieClip						m_movieClip;
	//------------------------------------------------

	private void Awake() {
		// Calls the base setup explicitly, because this Awake hides the base one instead of
		// overriding it.
		base.Awake();
		m_movieClip = GetComponent<MEMovieClip>();
	}

	protected override void FixedUpdate () {
		base.FixedUpdate();
		switch (m_state) {
		case CONTROLLER_STATE_t.IDLE :
			m_movieClip.SetAnimation("IDLE");
			break;
		case CONTROLLER_STATE_t.RUNNING :
			m_movieClip.SetAnimation("RUN");
			break;
		case CONTROLLER_STATE_t.ROLLING :
			m_movieClip.SetAnimation("RUN");
			break;
		case CONTROLLER_STATE_t.WALLSLIDING :
			m_movieClip.SetAnimation("WALL");
			break;
		case CONTROLLER_STATE_t.JUMPING :
			m_movieClip.SetAnimation("JUMP");
			break;
		case CONTROLLER_STATE_t.WALLJUMPING :
			m_movieClip.SetAnimation("WALL_JUMP");
			break;
		case CONTROLLER_STATE_t.FALLING :
			m_movieClip.SetAnimation("RUN");
			break;
		default :
			break;
		}
		
		// A zero direction leaves the mirror as it was, so the sprite keeps facing its last way.
		if (m_lastInputDirection > 0) {
			m_movieClip.m_mirrorH = true;
		} else if (m_lastInputDirection < 0) {
			m_movieClip.m_mirrorH = false;
		}
	}

	public override string GetState() {
		return m_state.ToString();
	}
}

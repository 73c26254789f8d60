/*
 * Unity component that spawns one avatar model from Resources, swaps textures and tint colors on
 * per-part materials, and plays animation clips chosen by type. The spawned model is held in a
 * static field, so all MEAvatar components share it, and displayAvatar must run before any
 * animation call can reach it. Each part's chosen color is stored in a field, so initOneSet can
 * put it back after a texture swap. Update keeps an idle clip running whenever nothing is playing,
 * and the static Play routes to whichever component was enabled last.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AvatarAnimations
{
	public AVATAR_ANIMS_t type;
	public AnimationClip clip;
	
	public AvatarAnimations()
	{
		
	}
};

public class MEAvatar : MonoBehaviour
{
	/// <summary>
	/// These base colors mean "no custom color": a stored part color equal to them is not
	/// re-applied by initOneSet. Eyes compare all three, and the other parts compare only color 0.
	/// </summary>
	public static Color m_base_color_2 = new Color(1,1,0, 1);
	public static Color m_base_color_1 = new Color(1,0,1, 1);
	public static Color m_base_color_0 = new Color(0,1,0, 1);

	public MEAvatarSex m_current_sexe;

	//colors
	private Color m_color_hat_0 = MEAvatar.m_base_color_0;
	/// <summary>
	/// Remembered per part by setColorOfPart, even when that part's material is null.
	/// </summary>
	private Color m_color_hair_0 = MEAvatar.m_base_color_0;
	private Color m_color_headset_0 = MEAvatar.m_base_color_0;
	private Color m_color_head_0 = MEAvatar.m_base_color_0;
	private Color m_color_eyes_0 = MEAvatar.m_base_color_0;
	private Color m_color_eyes_1 = MEAvatar.m_base_color_1;
	private Color m_color_eyes_2 = MEAvatar.m_base_color_2;
	private Color m_color_nose_0 = MEAvatar.m_base_color_0;
	private Color m_color_mouth_0 = MEAvatar.m_base_color_0;
	private Color m_color_beard_0 = MEAvatar.m_base_color_0;
	private Color m_color_body_0 = MEAvatar.m_base_color_0;
	private Color m_color_legs_0 = MEAvatar.m_base_color_0;

	/// <summary>
	/// Part materials are set outside this class; when one is null, the calls for that part return
	/// without doing anything.
	/// </summary>
	public Material m_Hat;
	public Material m_Hair;
	public Material m_HeadAccessory;
	public Material m_eyes;
	public Material m_nose;
	public Material m_beard;
	public Material m_mouth;
	public Material m_Head;

	public Material m_Body;
	public Material m_Legs;
	public Material m_necklace;
	public Material m_Robe;

	public List<AvatarAnimations> m_animations = new List<AvatarAnimations>();

	/// <summary>
	/// Set by OnEnable, so with several components the last one enabled receives the static Play
	/// calls.
	/// </summary>
	protected static MEAvatar m_instance = null;

	/// <summary>
	/// Static: one spawned model for every MEAvatar, which is what makes displayAvatar refuse to
	/// spawn a second one.
	/// </summary>
	public static GameObject m_avatar_3d_asset = null;

	public void OnEnable()
	{
		m_instance = this;
	}


	//Update some informations each frames
	void Update () 
	{
		// Once any clip ends and nothing is playing, an idle clip starts immediately, so the model
		// never stands without animation.
		if(m_avatar_3d_asset != null && m_avatar_3d_asset.animation.isPlaying == false)
		{
			PlayAnimation(AVATAR_ANIMS_t.IDLE, false);
		}
	}
	
	//functions
	
	public void displayAvatar()
	{
		// Guards against spawning a second model while one exists.
		if(m_avatar_3d_asset != null)
		{
			return ;
		}
		
		GameObject l_avatar =(GameObject)Instantiate(Resources.Load("3D/avatar"));
		
		l_avatar.transform.parent = transform;
		// position is world space, so the model sits at the world origin whatever the parent's
		// position.
		l_avatar.transform.position = new Vector3(0,0,0);

		m_avatar_3d_asset = l_avatar;
	}
	
	
	public void removeAvatar()
	{
		if(m_avatar_3d_asset == null)
		{
			return ;
		}
		
		Destroy(m_avatar_3d_asset);
		
		// Clearing the static reference lets displayAvatar spawn again and stops Update from
		// restarting idle.
		m_avatar_3d_asset = null;
	}
	
	//Functions specific to client
	//to change a component
	public void initOneSet(MEAvatarParts a_toSet, Texture a_texture)
	{
		if(a_texture == null)
		{
			// A null texture becomes the transparent texture, which in effect hides the part.
			a_texture = Resources.Load("Textures/Avatar/transparent", typeof(Texture2D)) as Texture2D;
		}

		switch (a_toSet)
		{
		case MEAvatarParts.MEAVAT_HAT:
			if(m_Hat == null)
				return;
			m_Hat.SetTexture("_MainTex", a_texture);
			break;
			
		case MEAvatarParts.MEAVAT_HAIR:
			if(m_Hair == null)
				return;
			m_Hair.SetTexture("_MainTex", a_texture);
			// Re-applies a custom color on the new texture; for example, after the hair is set to
			// red, loading a new hair texture keeps it red.
			if(m_color_hair_0 != m_base_color_0)
			{
				setColorOfPart(a_toSet, m_color_hair_0);
			}
			break;

		case MEAvatarParts.MEAVAT_HEADACCESSORY:
			if(m_HeadAccessory == null)
				return;
			m_HeadAccessory.SetTexture("_MainTex", a_texture);
			if(m_color_headset_0 != m_base_color_0)
			{
				setColorOfPart(a_toSet, m_color_headset_0);
			}
			break;
			
		case MEAvatarParts.MEAVAT_EYES:
			if(m_eyes == null)
				return;
			m_eyes.SetTexture("_MainTex", a_texture);
			// Eyes are re-applied when any of their three stored colors differs from its base.
			if(m_color_eyes_0 != m_base_color_0 || m_color_eyes_1 != m_base_color_1 || m_color_eyes_2 != m_base_color_2)
			{
				setColorOfPart(a_toSet, m_color_eyes_0, m_color_eyes_1, m_color_eyes_2);
			}
			break;
			
		case MEAvatarParts.MEAVAT_NOSE:
			if(m_nose == null)
				return;
			m_nose.SetTexture("_MainTex", a_texture);
			if(m_color_nose_0 != m_base_color_0)
			{
				setColorOfPart(a_toSet, m_color_nose_0);
			}
			break;
			
		case MEAvatarParts.MEAVAT_BEARD:
			if(m_beard == null)
				return;
			m_beard.SetTexture("_MainTex", a_texture);
			if(m_color_beard_0 != m_base_color_0)
			{
				setColorOfPart(a_toSet, m_color_beard_0);
			}
			break;
			
		case MEAvatarParts.MEAVAT_MOUTH:
			if(m_mouth == null)
				return;
			m_mouth.SetTexture("_MainTex", a_texture);
			if(m_color_mouth_0 != m_base_color_0)
			{
				setColorOfPart(a_toSet, m_color_mouth_0);
			}
			break;
			
		case MEAvatarParts.MEAVAT_HEAD:
			if(m_Head == null)
				return;
			m_Head.SetTexture("_MainTex", a_texture);
			if(m_color_head_0 != m_base_color_0)
			{
				setColorOfPart(a_toSet, m_color_head_0);
			}
			break;
			
		case MEAvatarParts.MEAVAT_BODY:
			if(m_Body == null)
				return;
			m_Body.SetTexture("_MainTex", a_texture);
			if(m_color_body_0 != m_base_color_0)
			{
				setColorOfPart(a_toSet, m_color_body_0);
			}
			break;
			
		case MEAvatarParts.MEAVAT_LEGS:
			if(m_Legs == null)
				return;
			m_Legs.SetTexture("_MainTex", a_texture);
			if(m_color_legs_0 != m_base_color_0)
			{
				// Only the first leg color is re-applied here; _TargetColor1 is left as the
				// material already has it.
				m_Legs.SetColor("_TargetColor", m_color_legs_0);
			}
			break;

		case MEAvatarParts.MEAVAT_ROBE:
			if(m_Robe == null)
				return;
			m_Robe.SetTexture("_MainTex", a_texture);
			// The robe takes the stored legs color, because setColorOfPart has no robe case.
			if(m_color_legs_0 != m_base_color_0)
			{
				m_Robe.SetColor("_TargetColor", m_color_legs_0);
			}
			break;

		case MEAvatarParts.MEAVAT_NECKLACE:
			if(m_necklace == null)
				return;
			// The necklace gets no color handling.
			m_necklace.SetTexture("_MainTex", a_texture);

			break;

			
		}
		
	}
	
	
	//To only change the color of one set
	public void setColorOfPart(MEAvatarParts a_toSet, Color a_color_0)
	{
		// The missing colors become base colors 1 and 2, so calling this for the eyes resets their
		// second and third stored colors to the base values.
		setColorOfPart(a_toSet, a_color_0, m_base_color_1, m_base_color_2);
	}

	public void setColorOfPart(MEAvatarParts a_toSet, Color a_color_0, Color a_color_1, Color a_color_2)
	{
		switch (a_toSet)
		{
		case MEAvatarParts.MEAVAT_HAT:
			// The color is stored before the null check, so it stays recorded even when the
			// material is missing.
			m_color_hat_0 = a_color_0;
			if(m_Hat == null)
				return;
			m_Hat.SetColor("_TargetColor", a_color_0);
			break;
			
		case MEAvatarParts.MEAVAT_HAIR:
			m_color_hair_0  = a_color_0;
			if(m_Hair == null)
				return;
			m_Hair.SetColor("_TargetColor", a_color_0);
			break;

		case MEAvatarParts.MEAVAT_HEADACCESSORY:
			m_color_headset_0  = a_color_0;
			if(m_HeadAccessory == null)
				return;
			m_HeadAccessory.SetColor("_TargetColor", a_color_0);
			break;
			
		case MEAvatarParts.MEAVAT_EYES:
			m_color_eyes_0  = a_color_0;
			m_color_eyes_1  = a_color_1;
			m_color_eyes_2  = a_color_2;
			if(m_eyes == null)
				return;
			// Eye colors go in reverse order: a_color_2 goes to _TargetColor and a_color_0 goes to
			// _TargetColor2.
			m_eyes.SetColor("_TargetColor", a_color_2);
			m_eyes.SetColor("_TargetColor1", a_color_1);
			m_eyes.SetColor("_TargetColor2", a_color_0);
			break;
			
		case MEAvatarParts.MEAVAT_NOSE:
			m_color_nose_0  = a_color_0;
			if(m_nose == null)
				return;
			m_nose.SetColor("_TargetColor", a_color_0);
			break;
			
		case MEAvatarParts.MEAVAT_BEARD:
			m_color_beard_0  = a_color_0;
			if(m_beard == null)
				return;
			m_beard.SetColor("_TargetColor", a_color_0);
			break;
			
		case MEAvatarParts.MEAVAT_MOUTH:
			m_color_mouth_0  = a_color_0;
			if(m_mouth == null)
				return;
			m_mouth.SetColor("_TargetColor", a_color_0);
			break;
			
		case MEAvatarParts.MEAVAT_HEAD:
			m_color_head_0  = a_color_0;
			if(m_Head == null)
				return;
			m_Head.SetColor("_TargetColor", a_color_0);
			break;
			
		case MEAvatarParts.MEAVAT_BODY:
			m_color_body_0  = a_color_0;
			if(m_Body == null)
				return;
			m_Body.SetColor("_TargetColor", a_color_0);
			// Body and legs also push the second color, but only color 0 is stored for
			// re-applying.
			m_Body.SetColor("_TargetColor1", a_color_1);
			break;
			
		case MEAvatarParts.MEAVAT_LEGS:
			//setcolor
			m_color_legs_0  = a_color_0;
			if(m_Legs == null)
				return;
			m_Legs.SetColor("_TargetColor", a_color_0);
			m_Legs.SetColor("_TargetColor1", a_color_1);
			break;

			
		}
		
	}
	
	
	
	
	
	public void eraseAllComponents()
	{
	}
	
	
	public void gotoAndPlay(string a_animation = "", int a_frame =  0)
	{
	}
	
	public void gotoAndStop(string a_animation = "", int a_frame = 0)
	{
	}

	///Play an animation immediatly
	public static void PlayAnimation(string a_name, bool waitForEnd = false)
	{
		if(m_avatar_3d_asset.animation != null)
		{
			if(waitForEnd && m_avatar_3d_asset.animation.isPlaying)
			{
				m_avatar_3d_asset.animation.CrossFadeQueued(a_name);
			}
			else
			{
				m_avatar_3d_asset.animation.Play(a_name);
			}
		}
	}

	public static void Play(AVATAR_ANIMS_t a_anim)
	{
		// Does nothing when no MEAvatar has been enabled.
		if(m_instance != null)
			m_instance.PlayAnimation(a_anim);
	}

	public void PlayAnimation(AVATAR_ANIMS_t a_anim, bool a_queue = false)
	{
		// An empty animation list only logs and returns.
		if(m_animations == null || m_animations.Count == 0)
		{
			Debug.Log ("[MEAvatar] No animation found for " + a_anim);
			return ;
		}

		// Collects the name of every clip of the requested type; Random.Range on ints excludes its
		// maximum, so with three matches the index is 0, 1 or 2.
		List<string> tmp_random = new List<string>();

		foreach(var anim in m_animations)
		{
			if(anim.type == a_anim)
				tmp_random.Add(anim.clip.name);
		}

		// Nothing plays when no clip matches or no model is spawned.
		if(tmp_random.Count > 0 && m_avatar_3d_asset != null)
		{
			// With queueing asked for and a clip playing, the chosen clip waits until the current
			// one ends.
			if(a_queue && m_avatar_3d_asset.animation.isPlaying)
			{
				m_avatar_3d_asset.animation.PlayQueued(tmp_random[Random.Range(0, tmp_random.Count)]);
			}
			else
			{
				m_avatar_3d_asset.animation.Play(tmp_random[Random.Range(0, tmp_random.Count)]);
			}
		}
	}
};

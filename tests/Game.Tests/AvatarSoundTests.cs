/*
 * Checks the avatar pipeline, from server prefs or the saved profile, through bundle loading and
 * the editor, to the rebuilt profile string and the upload. It then checks the sound, movie and
 * profile services. Loading and uploads finish over several frames, so tests wait on avatar states
 * with WaitAvatar or on conditions with RunUntil. Prefs builds the server-side preference
 * dictionary and TargetColor reads a material's tint by reflection. EngineLoop.Platform is
 * switched to reach the Android-only paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The avatar (prefs, bundle, editor), the sound, the movie and the profile, as Main1000e sets them up.
/// </summary>
public class AvatarSoundTests
{
	static MEAvatarCState AvatarState
	{
		get { return MEAvatarCreation.m_instance.m_AvatarCreationState; }
	}

	/// <summary>
	/// The failure message reports the state reached, so a stalled load shows where it stopped.
	/// </summary>
	static void WaitAvatar(MEAvatarCState a_state)
	{
		Assert.True(EngineLoop.RunUntil(() => AvatarState == a_state, 100), "avatar state " + AvatarState);
	}

	/// <summary>
	/// Avatar prefs as stats_avatar leaves them on the server: gender, colours, then "part:asset" pairs.
	/// </summary>
	static Dictionary<string, string> Prefs(string a_gender, string a_skin, string a_beard, string a_eyes, string a_hair, params string[] a_parts)
	{
		Dictionary<string, string> l_prefs = new Dictionary<string, string> { { "avatar_gender", a_gender }, { "avatar_color_skin", a_skin },
			{ "avatar_color_beard", a_beard }, { "avatar_color_eyes", a_eyes }, { "avatar_color_hair", a_hair } };
		// Every part key is first present with an empty value, so that parts not passed still
		// appear in the dictionary. Each "part:asset" argument then fills its key; for example
		// "hat:hat1" sets avatar_hat_id to hat1.
		foreach (string l_part in new[] { "hat", "hair", "head_accessory", "eyes", "nose", "beard", "mouth", "head", "body", "legs", "necklace", "robe" })
		{
			l_prefs["avatar_" + l_part + "_id"] = string.Empty;
		}
		foreach (string l_part in a_parts)
		{
			l_prefs["avatar_" + l_part.Split(':')[0] + "_id"] = l_part.Split(':')[1];
		}
		return l_prefs;
	}

	/// <summary>
	/// The tint a part's shader gets; the engine stand-in keeps material colours write-only, as no script reads them back.
	/// </summary>
	static Color TargetColor(Material a_material)
	{
		// Reads the private colour table by reflection and throws KeyNotFoundException when
		// _TargetColor was never set on that material.
		return ((Dictionary<string, Color>)typeof(Material).GetField("m_colors", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(a_material))["_TargetColor"];
	}

	[Fact]
	public void ServerPrefsShowTheAvatarAndTheEditorBuildsThemBack()
	{
		TestGame.Reset();
		GameServer l_server = TestGame.StartServer();
		try
		{
			GameServer.Player l_player = TestGame.AddPlayer(l_server);
			Dictionary<string, string> l_prefs = Prefs("2", "1", "2", "3", "4", "hat:hat1", "hair:hair2", "eyes:eyes0", "nose:nose0", "mouth:mouth0", "head:head0", "body:body1", "legs:legs0");
			l_player.Avatar = l_prefs;
			TestGame.Start(l_server);
			TestGame.LogIn();
			WaitAvatar(MEAvatarCState.MEAVATC_LOADED);
			MEBundle l_bundle = MEBundleManager.Instance.m_assetBundles.Single();
			Assert.True(l_bundle.IsLoaded);
			Assert.StartsWith("file://", l_bundle.path);
			// Gender "2" in the prefs loads as MEAVAT_WOMAN.
			Assert.Equal(MEAvatarSex.MEAVAT_WOMAN, MEAvatarCreation.m_Avatar.m_current_sexe);
			Assert.Contains(MEAvatar.m_avatar_3d_asset.GetComponentsInChildren<Transform>(), a_child => a_child.name == "tete");

			MEAvatarCreation.m_instance.startLoadEditor();
			WaitAvatar(MEAvatarCState.MEAVATC_EDITLOADED);
			MEAvatarCreation.m_instance.buildAvatar();
			// Each part entry is "index,asset", with the index following the part order in Prefs:
			// hat 0, hair 1, head_accessory 2, eyes 3, and so on up to robe 11. So "hat:hat1"
			// gives "0,hat1" and "body:body1" gives "8,body1".
			string l_built = "2,1,3,4,2;0,hat1;1,hair2;3,eyes0;4,nose0;6,mouth0;7,head0;8,body1;9,legs0";
			Assert.Equal(l_built, MEProfile.Avatar);
			Assert.Equal(l_built, PlayerPrefs.GetString("PROFILE_AVATAR"));
			// != compares references here, so the wait ends once a new dictionary has been stored
			// for the player. The following assert then checks that its contents equal the prefs
			// it was built from.
			Assert.True(EngineLoop.RunUntil(() => l_player.Picture != null && l_player.Avatar != l_prefs, 20));
			// The uploaded picture starts with the PNG signature.
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, l_player.Picture.Take(4));
			Assert.Equal(l_prefs, l_player.Avatar);

			// The avatar is rebuilt from what was built.
			WaitAvatar(MEAvatarCState.MEAVATC_LOADED);
			Assert.Equal(l_built, MEProfile.Avatar);
		}
		finally
		{
			l_server.Stop();
		}
	}

	[Fact]
	public void ProfilePrefsAndTheEditorChangesAreBuilt()
	{
		TestGame.Reset();
		GameServer l_server = TestGame.StartServer();
		try
		{
			GameServer.Player l_player = TestGame.AddPlayer(l_server);
			TestGame.Start(l_server);
			MEAvatarCreation.m_Avatar.m_HeadAccessory = new Material();
			// The profile avatar has colours but no parts, and logging in fills in the default
			// parts shown by the next assert, including the woman's robe.
			MEProfile.Avatar = "2,1,0,0,2";
			TestGame.LogIn();
			WaitAvatar(MEAvatarCState.MEAVATC_LOADED);
			Assert.Equal(MEAvatarSex.MEAVAT_WOMAN, MEAvatarCreation.m_Avatar.m_current_sexe);
			Assert.Equal("2,1,0,0,2;0,hat0;1,hair2;3,eyes0;4,nose0;6,mouth0;7,head0;8,body1;9,legs0;11,robe0", MEProfile.Avatar);

			MEAvatarCreation l_editor = MEAvatarCreation.m_instance;
			l_editor.startLoadEditor();
			WaitAvatar(MEAvatarCState.MEAVATC_EDITLOADED);
			l_editor.changeSex(MEAvatarSex.MEAVAT_MAN);
			// The robe has assets for a woman only: a man's robe does not change.
			l_editor.changeSelectedPart(MEAvatarParts.MEAVAT_ROBE);
			// Stepping the hat back by one leaves no hat, and stepping the hair back turns hair2
			// into hair1. The man's build then gains a beard and a necklace and drops the robe.
			l_editor.changePart(1);
			l_editor.changeSelectedPart(MEAvatarParts.MEAVAT_HAT);
			l_editor.changePart(-1);
			l_editor.changeSelectedPart(MEAvatarParts.MEAVAT_HAIR);
			l_editor.changePart(-1);
			l_editor.applyColor(MEAvatarColorParts.MEAVAT_COLOR_SKIN, 3);
			l_editor.applyColor(MEAvatarColorParts.MEAVAT_COLOR_EYES, 4);
			l_editor.buildAvatar();
			Assert.Equal("1,3,0,0,2;1,hair1;3,eyes0;4,nose0;5,beard0;6,mouth0;7,head0;8,body0;9,legs0;10,necklace0", MEProfile.Avatar);
			Assert.True(EngineLoop.RunUntil(() => l_player.Avatar != null, 20));
			// A removed part reaches the server as an empty id.
			Assert.Equal(string.Empty, l_player.Avatar["avatar_hat_id"]);
			Assert.Equal("hair1", l_player.Avatar["avatar_hair_id"]);
			WaitAvatar(MEAvatarCState.MEAVATC_LOADED);
			// The head accessory keeps the skin's tint when its texture is set again.
			Assert.Equal(new Color(0.859f, 0.918f, 0.910f), TargetColor(MEAvatarCreation.m_Avatar.m_HeadAccessory));

			// Every random part must be one of the man's assets, and the head is always present.
			l_editor.randomAvatar();
			l_editor.buildAvatar();
			string[] l_man = { "0,hat0", "0,hat1", "1,hair0", "1,hair1", "3,eyes0", "4,nose0", "5,beard0", "6,mouth0", "7,head0", "8,body0", "9,legs0", "10,necklace0" };
			Assert.All(MEProfile.Avatar.Split(';').Skip(1), a_part => Assert.Contains(a_part, l_man));
			Assert.Contains("7,head0", MEProfile.Avatar.Split(';'));
			WaitAvatar(MEAvatarCState.MEAVATC_LOADED);

			// Resetting gives a man with the first asset of each part and the colour values at 0.
			l_editor.resetAvatar();
			l_editor.buildAvatar();
			Assert.Equal("1,0,0,0,0;0,hat0;1,hair0;3,eyes0;4,nose0;5,beard0;6,mouth0;7,head0;8,body0;9,legs0;10,necklace0", MEProfile.Avatar);

			// With no saved parts, the editor starts the required parts on their first asset and the others empty.
			WaitAvatar(MEAvatarCState.MEAVATC_LOADED);
			MEAbstractConnection.Logout(true);
			l_editor.startLoadEditor();
			WaitAvatar(MEAvatarCState.MEAVATC_EDITLOADED);
			l_editor.buildAvatar();
			Assert.Equal("1,0,0,0,0;1,hair0;3,eyes0;4,nose0;6,mouth0;7,head0;8,body0;9,legs0", MEProfile.Avatar);
		}
		finally
		{
			l_server.Stop();
		}
	}

	[Fact]
	public void AnUncompressedBundleLoadsFromItsFile()
	{
		TestGame.Reset();
		// The uncompressed bundle is loaded from its file on Android. On Linux its path is a file
		// URL, and a bundle with no file fails to load.
		EngineLoop.Platform = RuntimePlatform.Android;
		TestGame.Start();
		MEBundle l_bundle = new MEBundle("avatarBundle_WebPlayer") { isCompressed = false };
		MEBundleManager.Instance.m_assetBundles.Add(l_bundle);

		Assert.True(MEBundleManager.Instance.LoadBundle(l_bundle));
		Assert.True(l_bundle.IsLoaded);
		AssetBundle l_assets = MEBundleManager.Instance.GetAssetBundle("avatarBundle_WebPlayer");
		Assert.Contains("1;1;hair0;hair1", ((TextAsset)l_assets.Load("ctrbdl", typeof(TextAsset))).text);
		Assert.Equal("hair1", l_assets.Load("hair1", typeof(Texture)).name);

		MEBundleManager.UnloadBundle("avatarBundle_WebPlayer");
		Assert.False(l_bundle.IsLoaded);
		// On the desktop its path is a file URL, and the file it names is read.
		EngineLoop.Platform = RuntimePlatform.LinuxPlayer;
		Assert.True(MEBundleManager.Instance.LoadBundle(l_bundle));
		Assert.False(MEBundleManager.Instance.LoadBundle(new MEBundle("missing") { isCompressed = false }));
	}

	[Fact]
	public void SoundsPlayQueueAndLoopAndVolumesGoToTheProfile()
	{
		TestGame.Reset();
		TestGame.Start();
		AudioClip l_right = Resources.Load("Sounds/right", typeof(AudioClip)) as AudioClip;
		AudioClip l_wrong = Resources.Load("Sounds/wrong", typeof(AudioClip)) as AudioClip;

		// The queued clip replaces the playing one within 0.55 seconds. The music playlist
		// advances the same way and wraps back to its first clip.
		MESound.Play(l_right);
		MESound.PlayQueued(l_wrong);
		Assert.Equal(l_right, MESound.Source.clip);
		EngineLoop.RunFor(0.55f);
		Assert.Equal(l_wrong, MESound.Source.clip);
		Assert.True(MESound.isPlaying());
		AudioClip l_win = Resources.Load("Sounds/win", typeof(AudioClip)) as AudioClip;
		MESound.PlayRandom(new List<AudioClip> { l_right, l_win });
		Assert.Contains(MESound.Source.clip, new[] { l_right, l_win });

		MESound.Instance.m_playList = new List<AudioClip> { l_right, l_wrong };
		MESound.PlayMusic();
		Assert.Equal(l_right, MESound.MusicSource.clip);
		EngineLoop.RunFor(0.55f);
		Assert.Equal(l_wrong, MESound.MusicSource.clip);
		// Pausing stops the music but keeps the current clip, and unpausing resumes it.
		EngineLoop.Pause(true);
		EngineLoop.RunFor(1f);
		Assert.False(MESound.MusicSource.isPlaying);
		Assert.Equal(l_wrong, MESound.MusicSource.clip);
		EngineLoop.Pause(false);
		Assert.True(MESound.MusicSource.isPlaying);
		EngineLoop.RunFor(0.55f);
		Assert.Equal(l_right, MESound.MusicSource.clip);

		// Volumes are clamped to 0..1, so 1.5 becomes 1 and -1 becomes 0. Subtracting 0.25 then
		// gives 0.75, shown as "75", and that value survives a save and a restart.
		MESound.VolumeEffect = 1.5f;
		MESound.VolumeMusic = -1f;
		Assert.Equal(1f, MEProfile.Options_Effects_Volume);
		Assert.Equal(0f, MESound.MusicSource.volume);
		MESound.Instance.AddEffectsVolume(-0.25f);
		Assert.Equal(0.75f, MESound.Source.volume);
		Assert.Equal("75", MESound.Instance.GetEffectsVolumePercentage());
		MEProfile.Save();
		EngineLoop.Reset();
		TestGame.Start();
		Assert.Equal(0.75f, MESound.VolumeEffect);
		Assert.Equal(0.75f, MESound.Source.volume);
		Assert.Equal(0f, MESound.VolumeMusic);
	}

	[Fact]
	public void MoviesPlayThroughHandheldOnAndroidOnly()
	{
		TestGame.Reset();
		TestGame.Start();
		// On a platform other than Android, Play leaves the status EMPTY. On Android a missing
		// file gives ERROR, and an existing one-byte file plays, not full screen, and is FINISHED
		// one frame later.
		MEMovie.Instance.Play("intro.mp4");
		Assert.Equal(MEMovieStatus.EMPTY, MEMovie.Instance.Status);

		EngineLoop.Platform = RuntimePlatform.Android;
		MEMovie.Instance.Play("missing.mp4");
		Assert.Equal(MEMovieStatus.ERROR, MEMovie.Instance.Status);
		string l_movie = Path.Combine(EngineLoop.PersistentDataPath, "intro.mp4");
		File.WriteAllBytes(l_movie, new byte[1]);
		MEMovie.Instance.Play(l_movie, false);
		Assert.Equal(MEMovieStatus.PLAYING, MEMovie.Instance.Status);
		Assert.Equal(l_movie, MEMovie.Instance.FileName);
		Assert.False(MEMovie.Instance.isFullScreen);
		EngineLoop.Frame();
		Assert.Equal(MEMovieStatus.FINISHED, MEMovie.Instance.Status);
	}

	[Fact]
	public void ProfileKeepsCustomFieldsErasesAndLogsMasked()
	{
		TestGame.Reset();
		TestGame.Start();
		// A second SetCustom on the same key overwrites the first, and an unknown key reads back
		// as an empty string.
		MEProfile.SetCustom("region", "12");
		MEProfile.SetCustom("region", "13");
		MEProfile.SetCustom("quiz", "3");
		MEProfile.mail = "anne@exemple.fr";
		MEProfile.password = "secret";
		MEProfile.Save();
		EngineLoop.Reset();
		TestGame.Start();
		Assert.Equal("13", MEProfile.GetCustom("region"));
		Assert.Equal("3", MEProfile.GetCustom("quiz"));
		Assert.Equal(string.Empty, MEProfile.GetCustom("none"));

		MEProfile.Log();
		TestGame.Click("o");
		EngineLoop.RunFor(0.3f);
		// The logged password is shown as asterisks, custom fields are prefixed with '*', and the
		// plain password appears in no control.
		Assert.NotNull(EngineLoop.FindControl("PASSWORD ::: ****"));
		Assert.NotNull(EngineLoop.FindControl("MAIL ::: anne@exemple.fr"));
		Assert.NotNull(EngineLoop.FindControl("*region ::: 13"));
		Assert.Null(EngineLoop.FindControl("secret"));

		// Erasing clears the mail and the money and removes the mail key from PlayerPrefs.
		MEProfile.EraseProfile();
		Assert.Equal(string.Empty, MEProfile.mail);
		Assert.Equal(0, MEProfile.Money);
		Assert.False(PlayerPrefs.HasKey("PROFILE_MAIL"));
	}
}

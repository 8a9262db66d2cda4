// Tests of the cutscene events: a sequence fires them on their affected objects as the sequencer does.
using System.Linq;
using UnityEngine;
using Xunit;

public class CutsceneEventTests
{
	/// <summary>
	/// Playing reports which of these clips are playing, in this order.
	/// </summary>
	static readonly string[] Clips = { "Cheer", "Bow", "Walk", "Roar", "Cutscene_Drag", "Cutscene_Struggle", "PortalOut" };

	static Animation Anim(GameObject go)
	{
		Animation a = go.AddComponent<Animation>();
		// With playAutomatically off, nothing plays until an event starts a clip.
		a.playAutomatically = false;
		foreach (string c in Clips) a.AddClip(new AnimationClip(c, 10f), c);
		return a;
	}

	/// <summary>
	/// One playing clip gives its name; none gives an empty string.
	/// </summary>
	static string Playing(GameObject go) { return string.Join(",", Clips.Where(go.animation.IsPlaying)); }

	static T Event<T>(USSequencer seq, float at, GameObject on) where T : USEventBase
	{
		GameObject go = new GameObject(typeof(T).Name);
		// Parenting under the sequencer puts the event in that sequence; FireTime is seconds into
		// it.
		go.transform.parent = seq.transform;
		T e = go.AddComponent<T>();
		e.FireTime = at;
		e.AffectedObject = on;
		return e;
	}

	static USSequencer Sequence() { USSequencer s = new GameObject("Sequence").AddComponent<USSequencer>(); s.Duration = 1f; return s; }

	[Fact]
	public void SequencePlaysTheClipsBreathAndSoundAndTheEndCutsceneLetsGoWhenDone()
	{
		TestKit.Fresh();
		GameObject hero = null, mib = null, giant = null, tesla = null, speaker = null;
		AutoPlaySequenceEnd end = null;
		Host.Scene("Cutscene", () => {
			hero = new GameObject("Hero");
			hero.AddComponent<AstarAI>().anim = Anim(hero);
			mib = new GameObject("MIB");
			mib.AddComponent<EnemyPathing>().anim = Anim(mib);
			giant = new GameObject("Giant");
			giant.AddComponent<GiantPathing>().anim = Anim(giant);
			GameObject breath = new GameObject("Breath", typeof(ParticleSystem));
			breath.transform.parent = giant.transform;
			breath.SetActive(false);
			// The breath starts inactive: the FX event at 0.1 s with enable set turns it on, and
			// the one at 0.5 s with enable unset turns it off.
			giant.AddComponent<EnemyGiant>().breath = breath;
			tesla = new GameObject("Tesla");
			Anim(tesla);
			speaker = new GameObject("Speaker", typeof(AudioSource));

			USSequencer seq = Sequence();
			Event<USPlayCheerAnimEvent>(seq, 0.1f, hero);
			Event<USPlayBowAnimEvent>(seq, 0.3f, hero);
			Event<USPlayWalkAnimEvent>(seq, 0.5f, hero);
			Event<USPlayMIBDragAnimEvent>(seq, 0.1f, mib);
			Event<USPlayTeslaStruggleAnimEvent>(seq, 0.1f, tesla);
			Event<USFrostGiantBreathAnimEvent>(seq, 0.1f, giant);
			Event<USFrostGiantBreathFXEvent>(seq, 0.1f, giant).enable = true;
			Event<USFrostGiantBreathFXEvent>(seq, 0.5f, giant);
			Event<ToggleAudioSource>(seq, 0.3f, speaker).enabled = false;
			end = seq.gameObject.AddComponent<AutoPlaySequenceEnd>();
			end.sequence = seq;
		});
		Host.Load("Cutscene");
		Host.Frame();
		end.PlayTheSequence();
		GameObject fx = giant.GetComponent<EnemyGiant>().breath;

		// At 0.2 s each 0.1 s event has fired; the giant's breath animation event plays Roar.
		Host.Run(0.2f);
		Assert.Equal(new[] { "Cheer", "Cutscene_Drag", "Roar", "Cutscene_Struggle" }, new[] { hero, mib, giant, tesla }.Select(Playing));
		Assert.True(fx.activeSelf && fx.GetComponent<ParticleSystem>().isPlaying);
		Assert.True(speaker.audio.enabled);
		// By 0.4 s the 0.3 s bow has replaced the cheer and the speaker's audio is off.
		Host.Run(0.2f);
		Assert.Equal("Bow", Playing(hero));
		Assert.False(speaker.audio.enabled);
		Host.Run(0.2f);
		Assert.Equal("Walk", Playing(hero));
		// The walk started at 0.5 s is set to loop.
		Assert.Equal(WrapMode.Loop, hero.animation["Walk"].wrapMode);
		Assert.False(fx.activeSelf);
		Assert.NotNull(end.sequence);
		Host.Run(0.5f);
		// Once the one-second sequence is done, the end component clears sequence.
		Assert.Null(end.sequence);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PortalOutActivatesTheChildrenElseTheObjectAndAnimNotSetPlaysNothing()
	{
		TestKit.Fresh();
		GameObject hero = null, body = null, muzzle = null, shell = null, inner = null, lone = null;
		Host.Scene("Portal", () => {
			hero = new GameObject("Hero");
			hero.tag = "Player";
			Anim(hero);
			// The hero's AstarAI gets no anim, unlike shell and lone, so neither the cheer nor
			// PortalOut plays on its Animation.
			hero.AddComponent<AstarAI>();
			Player player = hero.AddComponent<Player>();
			Weapon gun = new GameObject("Gun").AddComponent<Weapon>();
			muzzle = new GameObject("Muzzle");
			muzzle.transform.parent = gun.transform;
			gun.muzzleJoint = muzzle;
			player.AttachWeapon(gun);
			body = new GameObject("Body");
			body.transform.parent = hero.transform;
			body.SetActive(false);

			shell = new GameObject("Shell");
			shell.AddComponent<AstarAI>().anim = Anim(shell);
			inner = new GameObject("Inner");
			inner.transform.parent = shell.transform;
			inner.SetActive(false);
			// Shell is inactive with an inactive child, lone inactive with none: PortalOut
			// activates shell's child but leaves shell off, and activates lone itself.
			shell.SetActive(false);
			lone = new GameObject("Lone");
			lone.AddComponent<AstarAI>().anim = Anim(lone);
			lone.SetActive(false);

			USSequencer seq = Sequence();
			Event<USPlayCheerAnimEvent>(seq, 0.1f, hero);
			foreach (GameObject go in new[] { hero, shell, lone }) Event<USPlayPortalOutAnimEvent>(seq, 0.2f, go);
			seq.Play();
		});
		Host.Load("Portal");
		Host.Frame();
		// The muzzle is switched on after the first frame so the test can see PortalOut switch it
		// off.
		muzzle.SetActive(true);
		Host.Run(0.3f);
		Assert.Equal("", Playing(hero));
		Assert.True(body.activeSelf);
		Assert.False(muzzle.activeSelf);
		Assert.True(inner.activeSelf);
		Assert.False(shell.activeSelf);
		Assert.Equal("PortalOut", Playing(shell));
		Assert.True(lone.activeSelf);
		Assert.Equal("PortalOut", Playing(lone));
		Assert.Empty(Host.Errors);
	}
}

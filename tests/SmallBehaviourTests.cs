// Tests of the small behaviours and the plug-in examples, each in a small scene run by the engine stand-in.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SmallBehaviourTests
{
	[Fact]
	public void Md5SumIsLowerCaseHexOfTheUtf8Digest()
	{
		TestKit.Fresh();
		// Both values are MD5 digests written as 32 lower-case hex digits; the empty input still
		// gives a full digest.
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Wrapper.Md5Sum("abc"));
		Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", MD5Wrapper.Md5Sum(""));
	}

	[Fact]
	public void RotateTurnsRateDegreesASecondAndSpinOneDegreeAFrame()
	{
		TestKit.Fresh();
		Rotate rotate = null;
		GameObject spin = null;
		Host.Scene("Props", () => {
			rotate = new GameObject("Fan").AddComponent<Rotate>();
			rotate.axis = Vector3.up;
			rotate.rate = 90f;
			spin = new GameObject("Coin", typeof(Spin));
		});
		Host.Load("Props");
		// One second at rate 90 turns the fan 90 degrees about the up axis. The coin reaching 50
		// degrees at one degree a frame shows the host runs 50 frames a second.
		Host.Run(1f);
		Assert.Equal(90f, rotate.transform.eulerAngles.y, 2);
		Assert.Equal(50f, spin.transform.eulerAngles.y, 2);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LightFlickerKeepsTheIntensityBetween1Point5And1Point85()
	{
		TestKit.Fresh();
		Light lamp = null;
		Host.Scene("Lamp", () => {
			GameObject go = new GameObject("Lamp", typeof(Light), typeof(LightFlicker));
			go.transform.position = new Vector3(3f, 1f, 0f);
			lamp = go.light;
		});
		Host.Load("Lamp");
		// The starting values lie outside the expected range, so the first frame's intensity
		// replaces both.
		float min = 9f, max = 0f;
		for (int i = 0; i < 500; i++)
		{
			Host.Frame();
			min = Math.Min(min, lamp.intensity);
			max = Math.Max(max, lamp.intensity);
		}
		// Over 500 frames the flicker must come within about 0.06 of each bound and never pass
		// either one.
		Assert.InRange(min, 1.5f, 1.56f);
		Assert.InRange(max, 1.79f, 1.85f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void HackTapMovesTheStuffToTheNextMaterialWrappingAndItsZSwitchesEveryFiveSeconds()
	{
		TestKit.Fresh();
		Material[] mats = { new Material("Red"), new Material("Green") };
		Hack hack = null;
		Renderer[] stuff = new Renderer[2];
		Host.Scene("Hack", () => {
			new GameObject("EasyTouch", typeof(EasyTouch));
			hack = new GameObject("Terminal").AddComponent<Hack>();
			hack.mats = mats;
			hack.stuff = new GameObject[2];
			for (int i = 0; i < 2; i++)
			{
				hack.stuff[i] = new GameObject("Screen" + i);
				stuff[i] = hack.stuff[i].AddComponent<MeshRenderer>();
				stuff[i].material = mats[0];
			}
		});
		Host.Load("Hack");
		// One frame runs first so the scene's behaviours have started before the first tap.
		Host.Frame();
		// The first tap moves every screen from mats[0] to mats[1]. The second tap, at 174, wraps
		// from the last material back to mats[0].
		Host.Touch(hack.gameObject, Vector3.zero);
		// Assert.Same requires the exact Material objects from mats, not copies.
		Assert.All(stuff, r => Assert.Same(mats[1], r.sharedMaterial));
		Host.Run(1f);
		Host.Touch(hack.gameObject, Vector3.zero);
		Assert.All(stuff, r => Assert.Same(mats[0], r.sharedMaterial));
		// Touching a screen instead of the terminal leaves the materials as they are.
		Host.Touch(stuff[0].gameObject, Vector3.zero);
		Assert.All(stuff, r => Assert.Same(mats[0], r.sharedMaterial));

		List<float> zs = new List<float>();
		// Each 5.04 s run crosses one five-second switch. The z therefore alternates, and the
		// third sample equals the first.
		for (int i = 0; i < 3; i++) { Host.Run(5.04f); zs.Add(hack.transform.position.z); }
		Assert.Equal(new[] { 71.12332f, 75.90853f, 71.12332f }, zs);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CharacterStateRunsTheIdleHooksAsTheMachineEntersStaysAndLeaves()
	{
		TestKit.Fresh();
		CharacterState machine = null;
		Host.Scene("Char", () => machine = new GameObject("Hero").AddComponent<CharacterState>());
		Host.Load("Char");
		// At 50 frames a second, 0.06 s is three frames. The log expects one "IN IDLE" and then
		// one "ON IDLE" per frame.
		Host.Run(0.06f);
		Assert.Equal(new[] { "IN IDLE", "ON IDLE", "ON IDLE", "ON IDLE" }, Host.Log);
		machine.state = "Run";
		Host.Frame();
		// Leaving Idle logs "OUT IDLE" once. The next frame in "Run" adds nothing, so the count
		// stays 4 + 1 = 5.
		Assert.Equal("OUT IDLE", Host.Log[Host.Log.Count - 1]);
		Host.Frame();
		Assert.Equal(5, Host.Log.Count);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ExampleBallKeepsItsSpeedAndReachingTheFloorEndsTheGameWhereItLanded()
	{
		TestKit.Fresh();
		GA_ExampleController paddle = null;
		GameObject ball = null;
		Host.Scene("GA Example", () => {
			ball = new GameObject("Ball", typeof(Rigidbody), typeof(SphereCollider));
			ball.transform.position = new Vector3(0f, 5f, 0f);
			ball.AddComponent<GA_ExampleBall>().Speed = 4f;
			paddle = new GameObject("Paddle", typeof(Rigidbody), typeof(BoxCollider)).AddComponent<GA_ExampleController>();
			paddle.Speed = 3f;
			// With gravity off, the paddle's velocity comes only from input: axis -1 times Speed 3
			// gives x = -3 at 225.
			paddle.rigidbody.useGravity = false;
			paddle.transform.position = new Vector3(0f, 0f, 5f);
			GameObject floor = new GameObject("Floor", typeof(BoxCollider), typeof(MeshRenderer), typeof(GA_ExampleFloor));
			floor.renderer.material = new Material("Floor");
			// The 20×1×20 floor box is centred at the origin, so its top is at y = 0.5. The
			// landing point at 230 is expected near it, between 0.4 and 1.1.
			floor.GetComponent<BoxCollider>().size = new Vector3(20f, 1f, 20f);
		});
		Host.Load("GA Example");
		Host.SetAxis("Horizontal", -1f);
		Host.Run(0.5f);
		// Gravity pulls the ball down (y < 0), yet its speed stays at 4.
		Assert.Equal(4f, ball.rigidbody.velocity.magnitude, 3);
		Assert.True(ball.rigidbody.velocity.y < 0f);
		Assert.Equal(-3f, paddle.rigidbody.velocity.x, 3);
		Assert.Empty(GA_ExampleHighScore.gameOvers);
		Host.Run(1.5f);
		// The ball is compared with == null because a destroyed object compares equal to null even
		// while the C# reference remains.
		Assert.True(ball == null);
		Vector3 end = Assert.Single(GA_ExampleHighScore.gameOvers);
		Assert.InRange(end.y, 0.4f, 1.1f);
		Assert.Equal(Color.red, GameObject.Find("Floor").renderer.material.color);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ChatParticipantShowsAFollowingHudTextAndRegistersOrWithoutARootRemovesItself()
	{
		TestKit.Fresh();
		// The prefab is a root with a child "Text" that carries the HUDText.
		GameObject label = Host.Prefab("ChatLabel", p => new GameObject("Text", typeof(HUDText)).transform.parent = p.transform);
		ChatParticipant bob = null;
		Host.Scene("Chat", () => {
			new GameObject("HUD", typeof(HUDRoot));
			new GameObject("Chat", typeof(ChatManager));
			bob = new GameObject("Bob").AddComponent<ChatParticipant>();
			bob.prefab = label;
		});
		Host.Load("Chat");
		Host.Frame();
		// The hero moves only after the first frame, so the equal positions at 253 show the text
		// follows him each frame, not just at spawn.
		bob.transform.position = new Vector3(2f, 0f, 7f);
		Host.Frame();
		Assert.NotNull(bob.hudText);
		Assert.Equal("HUD", bob.hudText.transform.root.name);
		Assert.Equal(bob.transform.position, bob.hudText.transform.position);
		Assert.Same(bob, Assert.Single(ChatManager.instance.participants));

		Host.Scene("No HUD", () => {
			new GameObject("Chat", typeof(ChatManager));
			bob = new GameObject("Bob").AddComponent<ChatParticipant>();
			bob.prefab = label;
		});
		Host.Load("No HUD");
		Host.Frame();
		// Without a HUDRoot, the ChatParticipant component removes itself (bob == null). Its
		// GameObject "Bob" stays, and nothing is registered.
		Assert.True(bob == null);
		Assert.NotNull(GameObject.Find("Bob"));
		Assert.Empty(ChatManager.instance.participants);
		Assert.Empty(Host.Errors);
	}
}

using UnityEngine;
using Xunit;

// The pieces that draw a battle or the deploy screen, each on its own object with its serialized
// fields set as its prefab would set them.
[Collection("Engine")]
public class DisplayTests
{
	static T Piece<T>(params (string, object)[] fields) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T piece = go.AddComponent<T>();
		foreach ((string field, object value) in fields)
			TestEnv.Set(piece, field, value);
		go.SetActive(true);
		return piece;
	}

	[Fact]
	public void GaugesShowTheirPiecesWindowAndBackBillboardsDrawBeforeGeometry()
	{
		TestEnv.Fresh();
		new GameObject("Camera").AddComponent<Camera>();
		Texture texture = new Texture2D(256, 64, TextureFormat.ARGB32, false);

		// A 128 px piece at x 64: its window, half the piece wide, starts at 0.25 of the texture when
		// full and has slid half its width (0.125) at half.
		BillboardGaugeController gauge = Piece<BillboardGaugeController>(("_mainTex", texture), ("_pieceRect", new Rect(64, 0, 128, 32)));
		gauge.SetGauge(0.5f);
		for (int i = 0; i < 30; i++) StandIn.Frame();
		Assert.Equal(0.375f, gauge.renderer.material.mainTextureOffset.x, 4);

		DTBillboard back = Piece<DTBillboard>(("_mainTex", texture), ("_pieceRect", new Rect(0, 0, 64, 64)), ("_renderBack", true));
		StandIn.Frame();
		Assert.Equal(1990, back.renderer.material.renderQueue);
	}

	[Fact]
	public void TheClimaxCameraWakesWithoutBloomAndEffectsFadeOverTheirOwnRampTime()
	{
		TestEnv.Fresh();
		GameSettings.HDR = 1;
		FightCamController fightCam = Piece<FightCamController>();
		Assert.Same(fightCam, FightCamController.Instance);

		// Two seconds of ramp: one second into it the emission is at half.
		GameObject go = new GameObject("Effect");
		ParticleEmitter emitter = go.AddComponent<ParticleEmitter>();
		emitter.maxEmission = 40;
		DelayAndRampDownController ramp = go.AddComponent<DelayAndRampDownController>();
		TestEnv.Set(ramp, "_stayTime", 0f);
		TestEnv.Set(ramp, "_rampDownTime", 2f);
		StandIn.Frame();
		Assert.True(emitter.emit);
		for (int i = 1; i < 30; i++) StandIn.Frame();
		Assert.Equal(20f, emitter.maxEmission, 1);
	}

	[Fact]
	public void TheInventoryArrowScalesTo480pAndAPartySlotForgetsATouchReleasedOutsideIt()
	{
		TestEnv.Fresh();
		TestEnv.Boot();
		Assert.Equal(ControlTower.ScrRes.k480p, ControlTower.Instance.ScrResolution);
		GUITexture arrow = new GameObject("Arrow").AddComponent<GUITexture>();
		Piece<ArrowController>(("_arrow", arrow)).Show(606, 405);
		Assert.Equal(new Rect(272, 182, 0, 0), arrow.pixelInset);

		// A slot of 100 x 100 px in the corner, its unit free to drag out.
		FaceBoxController face = Piece<FaceBoxController>(("_face", new GameObject("Face").AddComponent<GUITexture>()));
		GUITexture slotBack = new GameObject("Back").AddComponent<GUITexture>();
		slotBack.pixelInset = new Rect(0, 0, 100, 100);
		PartySlotController slot = Piece<PartySlotController>(("_back", slotBack),
			("_face", new GameObject("SlotFace").AddComponent<GUITexture>()), ("_faceCover", new GameObject("Cover").AddComponent<GUITexture>()),
			("_level", new GameObject("Level").AddComponent<GUIText>()), ("_exp", new GameObject("Exp").AddComponent<GUIText>()),
			("_backTextures", new Texture[] { new Texture2D(2, 2, TextureFormat.ARGB32, false) }));
		slot.Activate(true, 0, 1, 0, new Texture2D(32, 32, TextureFormat.ARGB32, false), false);
		TouchController.Instance.OnStart();
		TouchController.Instance.IsLocked = false;

		// A touch that begins in the slot, moves and ends outside it starts nothing; a later touch that
		// begins outside and moves over the slot doesn't drag the unit out either.
		foreach ((TouchPhase phase, float x) in new[] { (TouchPhase.Began, 50f), (TouchPhase.Moved, 300f), (TouchPhase.Ended, 300f), (TouchPhase.Began, 300f), (TouchPhase.Moved, 50f) })
		{
			StandIn.SetTouches(new Touch(0, new Vector2(x, 50), phase));
			TouchController.Instance.OnUpdate();
			StandIn.Frame();
		}
		StandIn.SetTouches();
		Assert.False(face.IsActivated);
	}
}

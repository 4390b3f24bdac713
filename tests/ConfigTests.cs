/*
 * Tests GameConfig persistence, ScreenShot's choice of photos, MaskBlender's post effect and a few
 * small platform and UI scripts, each by building objects in a registered scene and stepping the
 * engine. Fresh resets EngineHost and points PERSISTENT_DATA_PATH at a new temporary folder, so
 * every check starts with nothing saved. SetAll and Flags write and read the same eleven switches
 * in the same order, so one bool can set them all and one Assert.All can check them all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Settings, screenshots, the mask blender and the small scripts.
public class ConfigTests : IDisposable {
	// Nothing the scripts ran threw or logged an engine error.
	public void Dispose() {
		Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
	}

	static string Fresh() {
		EngineHost.Reset();
		string dir = MotionRig.Temp();
		// Settings that GameConfig.Save writes are expected in this folder, so a new folder means
		// no saved settings.
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
		return dir;
	}

	// Builds objects as a scene does: Awake/OnEnable run once the builder has filled the fields.
	static void Scene(Action build) {
		EngineHost.RegisterScene("test", build);
		EngineHost.LoadScene("test");
	}

	/// <summary>
	/// enableKeboard gets the opposite of on, and Flags negates it back, so on = true reads as all
	/// true.
	/// </summary>
	static void SetAll(GameConfig.TipMode tip, GameConfig.MotionCheck check, GameConfig.ScreenMode screen, int size, bool on, string camera) {
		GameConfig.tipMode = tip; GameConfig.motionCheck = check; GameConfig.screenMode = screen; GameConfig.camerasize = size;
		GameConfig.defaultCamera = camera; GameConfig.firstRun = true;
		GameConfig.enableUpload = GameConfig.usegif = GameConfig.enableSE = GameConfig.enableVoice = GameConfig.enableBGM = on;
		GameConfig.enablePreVoice = GameConfig.enableSaveLesson = GameConfig.enableUseGif = GameConfig.enableCreateNewUser = on;
		GameConfig.enableAutoLogin = on; GameConfig.enableKeboard = !on;
	}

	static bool[] Flags() {
		return new[] { GameConfig.enableUpload, GameConfig.usegif, GameConfig.enableSE, GameConfig.enableVoice, GameConfig.enableBGM,
			GameConfig.enablePreVoice, GameConfig.enableSaveLesson, GameConfig.enableUseGif, GameConfig.enableCreateNewUser,
			GameConfig.enableAutoLogin, !GameConfig.enableKeboard };
	}

	[Fact]
	public void SavedSettingsAreLoadedAtStartAndPickTheCamera() {
		string dir = Fresh();
		string camA = Directory.CreateDirectory(Path.Combine(dir, "camA")).FullName, camB = Directory.CreateDirectory(Path.Combine(dir, "camB")).FullName;
		// CAMERA_FRAMES lists two camera folders separated by a colon; the saved defaultCamera
		// names the second one.
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", camA + ":" + camB);
		// These values are the opposite of those the next SetAll writes, so each assert shows
		// whether the saved value or the default won.
		SetAll(GameConfig.TipMode.Off, GameConfig.MotionCheck.None, GameConfig.ScreenMode.Three, 1, false, camB);
		GameConfig.Save();

		// A new start on the same folder: the defaults until the dialog is made, then the saved values.
		EngineHost.Reset();
		SetAll(GameConfig.TipMode.Smart, GameConfig.MotionCheck.Normal, GameConfig.ScreenMode.Two, 0, true, string.Empty);
		ConfigDialog.instance.Hide();
		Assert.False(ConfigDialog.instance.gameObject.activeSelf);
		Assert.Equal(GameConfig.TipMode.Off, GameConfig.tipMode);
		Assert.Equal(GameConfig.MotionCheck.None, GameConfig.motionCheck);
		Assert.Equal(GameConfig.ScreenMode.Three, GameConfig.screenMode);
		Assert.Equal(1, GameConfig.camerasize);
		Assert.All(Flags(), Assert.False);
		Assert.False(GameConfig.firstRun);
		// currCameraIndex follows defaultCamera: camB is the second entry of CAMERA_FRAMES, so 1,
		// and a name that is not listed, such as gone, gives 0.
		Assert.Equal(1, GameConfig.currCameraIndex);
		GameConfig.defaultCamera = "gone";
		Assert.Equal(0, GameConfig.currCameraIndex);
		ConfigDialog.instance.Show();
		Assert.True(ConfigDialog.instance.gameObject.activeSelf);

		// Nothing saved yet: every default stays and the first camera is used.
		Fresh();
		SetAll(GameConfig.TipMode.Smart, GameConfig.MotionCheck.Normal, GameConfig.ScreenMode.Two, 0, true, string.Empty);
		ConfigDialog.instance.Hide();
		Assert.Equal(GameConfig.MotionCheck.Normal, GameConfig.motionCheck);
		Assert.All(Flags(), Assert.True);
		Assert.True(GameConfig.firstRun);
		Assert.Equal(0, GameConfig.currCameraIndex);
		// Cleared so the camera list does not leak into other tests run in the same process.
		Environment.SetEnvironmentVariable("CAMERA_FRAMES", null);
	}

	static Texture2D Solid(byte v) {
		// An 8x6 texture (48 pixels) of grey v with full alpha; since each test passes its score
		// as v, a photo's red value identifies which shot it came from.
		Texture2D t = new Texture2D(8, 6, TextureFormat.RGBA32, false);
		t.SetPixels32(Enumerable.Repeat(new Color32(v, v, v, 255), 48).ToArray());
		return t;
	}

	// The first pixel of a render texture, read back as the game reads its captures.
	static Color32 Pixel(RenderTexture rt) {
		// ReadPixels reads from RenderTexture.active, so the source must be made active first.
		RenderTexture.active = rt;
		Texture2D t = new Texture2D(rt.width, rt.height, TextureFormat.RGBA32, false);
		t.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
		return t.GetPixels32()[0];
	}

	[Fact]
	public void ScreenShotKeepsThreePhotosOnePerGroupByScore() {
		Fresh();
		Scene(() => new GameObject("shots").AddComponent<ScreenShot>());
		EngineHost.Step();
		ScreenShot shots = ScreenShot.instance;
		// take(score, group, v) captures Solid(v) with 0.25 as the second argument and a Normal
		// result.
		var take = new Action<int, int, byte>((score, group, v) => shots.TakeScreenShot(Solid(v), 0.25f, score, group, MotionSegment.Result.Normal));
		take(50, 0, 50);
		take(99, 0, 99);                      // same group again: ignored
		take(70, 1, 70);
		take(30, 2, 30);
		// At most one photo per group, kept from the highest score down: the 99 in group 0 is
		// ignored although it beats every kept score.
		Assert.Equal(new[] { 70, 50, 30 }, shots.capturePhotos.Select(p => p.score));
		Assert.Equal(320, shots.capturePhotos[0].texture.width);
		take(60, 3, 60);                      // above the lowest: replaces the lowest
		take(80, 4, 80);                      // a new best also replaces the lowest
		take(40, 5, 40);                      // below the lowest: dropped
		// Trace: 70, 50, 30; then 60 replaces 30; 80 replaces 50; 40 is below 60, leaving 80, 70,
		// 60.
		Assert.Equal(new[] { 80, 70, 60 }, shots.capturePhotos.Select(p => p.score));
		// Reading pixels proves the textures moved together with their scores, not only the score
		// fields.
		Assert.Equal(new byte[] { 80, 70, 60 }, shots.capturePhotos.Select(p => Pixel(p.texture).r));
		Assert.All(shots.capturePhotos, p => Assert.True(p.used));
	}

	[Fact]
	public void MaskBlenderAddsTintedRenderWhenEnabled() {
		Fresh();
		MaskBlender blender = null, stopped = null;
		MeshRenderer mesh = null;
		Scene(() => {
			// Two blenders are built in one scene: the first stops on start, the second does not;
			// mesh ends as the second one's quad.
			foreach (bool stop in new[] { true, false }) {
				GameObject go = new GameObject("maskCamera");
				go.AddComponent<Camera>();
				mesh = new GameObject("quad").AddComponent<MeshRenderer>();
				mesh.material = new Material(null);
				// stopped takes the blender from the previous pass, so after the loop it holds the
				// first (stopOnStart) one.
				stopped = blender;
				blender = go.AddComponent<MaskBlender>();
				blender.stopOnStart = stop;
				blender.meshRenderer = mesh;
				blender.addtiveMat = new Material(null);
				blender.instensity = 0.5f;
			}
		});
		EngineHost.Step();
		// Start turns off only the one that stops on start; the cameras draw only when asked.
		Assert.Equal((false, true), (stopped.enabled, blender.enabled));
		Assert.False(blender.GetComponent<Camera>().enabled);

		Texture2D mask = Solid(200);
		RenderTexture dst = new RenderTexture(4, 4, 0);
		// The disabled blender leaves its quad's texture unset and dst unchanged, so its alpha
		// stays 0.
		stopped.DoPostEffect(mask, dst);
		Assert.Null(stopped.meshRenderer.material.mainTexture);
		Assert.Equal(0, Pixel(dst).a);

		blender.DoPostEffect(mask, dst);
		Assert.Same(mask, mesh.material.mainTexture);
		// The material colour is expected to be white even though instensity is 0.5.
		Assert.Equal(Color.white, mesh.material.color);
		Assert.Equal(255, Pixel(dst).a);        // the camera's (black, opaque) render was added into dst
	}

	[Fact]
	public void SmallScriptsHideByPlatformCallBackAndShowLevel() {
		// Each platform gets a fresh scene: DeactiveOnIOS hides only on IPhonePlayer, while
		// DeactiveOnMobile hides on Android and IPhonePlayer alike.
		foreach (RuntimePlatform platform in new[] { RuntimePlatform.WindowsPlayer, RuntimePlatform.Android, RuntimePlatform.IPhonePlayer }) {
			Fresh();
			EngineHost.Platform = platform;
			GameObject ios = null, mobile = null;
			Scene(() => {
				ios = new GameObject("ios");
				ios.AddComponent<DeactiveOnIOS>();
				mobile = new GameObject("mobile");
				mobile.AddComponent<DeactiveOnMobile>();
			});
			EngineHost.Step();
			Assert.Equal(platform != RuntimePlatform.IPhonePlayer, ios.activeSelf);
			Assert.Equal(platform == RuntimePlatform.WindowsPlayer, mobile.activeSelf);
		}

		Fresh();
		AndroidShow show = null;
		ApplicationHandle handle = null;
		LevelUI level = null;
		// destroyed counts onDestroy calls; the callback is set after the scene is built and
		// before the first Step.
		int destroyed = 0;
		Scene(() => {
			show = new GameObject("show").AddComponent<AndroidShow>();
			handle = new GameObject("handle").AddComponent<ApplicationHandle>();
			level = new GameObject("level").AddComponent<LevelUI>();
			level.levelLabel = new GameObject("label").AddComponent<Text>();
			// level and test are set inside the builder, before Awake/OnEnable, and the first Step
			// is expected to show 7 and reset test to false.
			level.level = 7;
			level.test = true;
		});
		handle.onDestroy = () => destroyed++;
		EngineHost.Step();
		Assert.False(show.enabled);           // turns itself off whenever it is enabled
		show.enabled = true;
		Assert.False(show.enabled);
		Assert.Equal("7", level.levelLabel.text);
		Assert.False(level.test);
		level.SetLevel(12);
		Assert.Equal("12", level.levelLabel.text);
		// Destroy is deferred, so one Step runs before the count is checked, and the callback must
		// have run exactly once.
		UnityEngine.Object.Destroy(handle.gameObject);
		EngineHost.Step();
		Assert.Equal(1, destroyed);
	}
}

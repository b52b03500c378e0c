// Effects set their values on the plain stand-ins; night switches its objects and lights.
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class VisualTests : GameTest {
	[Fact]
	public void NightSwitchesObjectsLightsAndState() {
		// LightNight's state is static, so it is reset before the test and again in the finally
		// block, which keeps night from carrying into later tests.
		LightNight.Reset();
		GameObject g = new GameObject("LightNight");
		g.SetActive(false);
		LightNight night = g.AddComponent<LightNight>();
		night.daytimeLight = new GameObject("Sun").AddComponent<Light>();
		night.nightLight = new GameObject("Moon").AddComponent<Light>();
		night.dayTimeObject = new[] { new GameObject("Market") };
		night.nightTimeObject = new[] { new GameObject("Ghosts") };
		night.dayTimeNPCs = new GameObject[0];
		night.nightTimeNPCs = new GameObject[0];
		night.weatherParticles = new GameObject[0];
		night.weatherParticlesNight = new[] { new GameObject("Fireflies") };
		night.waterMeshes = new[] { new GameObject("Water").AddComponent<MeshRenderer>() };
		night.dayWaterAlpha = 0.8f;
		night.nightWaterAlpha = 0.3f;
		night.nightAmbience = Color.blue;
		night.camClearColorNight = Color.black;
		g.SetActive(true);
		// After activation the scene is in day: day objects are shown, night ones are hidden, and
		// the sound state DayState is Day.
		EngineLoop.Step(3);
		Assert.True(night.dayTimeObject[0].activeSelf);
		Assert.False(night.nightTimeObject[0].activeSelf);
		Assert.Equal("Day", AkSoundEngine.states["DayState"]);

		// Switching to night is expected to swap both lights, both object sets and the night
		// weather within two steps. It is also expected to set the ambient light, the camera clear
		// colour, the water alpha and the sound state.
		LightNight.SetNightState(true);
		try {
			EngineLoop.Step(2);
			Assert.False(night.daytimeLight.gameObject.activeSelf);
			Assert.True(night.nightLight.gameObject.activeSelf);
			Assert.False(night.dayTimeObject[0].activeSelf);
			Assert.True(night.nightTimeObject[0].activeSelf);
			Assert.True(night.weatherParticlesNight[0].activeSelf);
			Assert.Equal(Color.blue, RenderSettings.ambientLight);
			Assert.Equal(Color.black, Camera.main.backgroundColor);
			// Water alpha is read from each water material's _MainAlpha: 0.3 by night against 0.8
			// by day.
			Assert.Equal(0.3f, night.waterMeshes[0].material.GetFloat("_MainAlpha"));
			Assert.Equal("Night", AkSoundEngine.states["DayState"]);
		} finally {
			LightNight.Reset();
		}
		// Reset brings the day settings back within two steps.
		EngineLoop.Step(2);
		Assert.True(night.daytimeLight.gameObject.activeSelf);
		Assert.True(night.dayTimeObject[0].activeSelf);
		Assert.Equal(0.8f, night.waterMeshes[0].material.GetFloat("_MainAlpha"));
	}

	[Fact]
	public void FadeVignetteAndPostEffectsSetTheirValues() {
		Image fade = ScreenFade.instance.GetComponent<Image>();
		ScreenFade.instance.SetColor(Color.black);
		ScreenFade.instance.FadeOut(0.5f);
		// 1 s covers the 0.5 s fade-out and leaves the black image fully opaque; after the fade-in
		// the image is disabled.
		EngineLoop.RunFor(1f);
		Assert.True(ScreenFade.instance.IsFaded());
		Assert.Equal(1f, fade.color.a, 2);
		ScreenFade.instance.FadeIn(0.5f);
		EngineLoop.RunFor(1f);
		Assert.False(fade.enabled);
		Assert.False(ScreenFade.instance.IsFading());

		// The vignette blends to its target and decays back to its base.
		PostProcessProfile profile = Camera.main.GetComponent<PostProcessVolume>().sharedProfile;
		profile.TryGetSettings(out Vignette vignette);
		// One step after LerpTo the vignette already shows intensity 0.6 in red, and 1.5 s later
		// it is back at 0.25 in black.
		VignetteControl.instance.LerpTo(Color.red, 0.6f, 0.5f, 1f);
		EngineLoop.Step(1);
		Assert.Equal(0.6f, vignette.intensity.value, 2);
		Assert.Equal(Color.red, vignette.color.value);
		EngineLoop.RunFor(1.5f);
		Assert.Equal(0.25f, vignette.intensity.value, 2);
		Assert.Equal(Color.black, vignette.color.value);

		// The chromatic value is written straight to the profile's ChromaticAberration intensity.
		PostprocessingControl.instance.SetChromaticValue(0.7f);
		profile.TryGetSettings(out ChromaticAberration chroma);
		Assert.Equal(0.7f, chroma.intensity.value, 2);
	}

	[Fact]
	public void FlickeringLightVariesAndGoesOutFarAway() {
		GameObject g = new GameObject("Torch");
		g.SetActive(false);
		Light light = g.AddComponent<Light>();
		light.range = 5f;
		light.intensity = 2f;
		LightFlicker flicker = g.AddComponent<LightFlicker>();
		flicker.range = 5f;
		flicker.rangeVariation = 2f;
		flicker.intensity = 2f;
		flicker.intensityVariation = 1f;
		flicker.maxDistance = 20f;
		g.SetActive(true);
		// low starts above and high below any expected intensity, so the first sample sets both.
		float low = 10f, high = 0f;
		for (int i = 0; i < 120; i++) {
			EngineLoop.Step(1);
			low = Mathf.Min(low, light.intensity);
			high = Mathf.Max(high, light.intensity);
		}
		Assert.True(high - low > 0.05f);
		// Over 120 frames the intensity must vary by more than 0.05 yet stay within 1.5–2.5 around
		// its base of 2.
		Assert.InRange(low, 1.5f, 2.5f);
		Assert.InRange(high, 1.5f, 2.5f);
		Assert.True(light.enabled);
		// 50 units from the camera is past maxDistance 20, so the light turns off on the next
		// step.
		g.transform.position = CameraMovementControl.instance.transform.position + Vector3.right * 50f;
		EngineLoop.Step(1);
		Assert.False(light.enabled);
	}
}

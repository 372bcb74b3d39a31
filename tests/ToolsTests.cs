/*
 * Tests exercise editor generators built through the Host scene and asset helpers, plus the
 * MainAudio service. Each test resets or boots World first so objects from earlier tests cannot
 * leak into its assertions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>The editor's generators over the host's builders, and the audio service.</summary>
public class ToolsTests
{
	[Fact]
	public void LevelButtonsCollectsLevelChildrenInOrder()
	{
		World.Reset();
		var buttons = new GameObject("LevelButtons").AddComponent<LevelButtons>();
		// Children are added out of order, and Level5 comes after a missing Level4, so the
		// assertion checks that Regenerate sorts numerically and drops Level5.
		foreach (int i in new[] { 2, 0, 3, 1 })
			Host.Scenes.Child(buttons.gameObject, "Level" + i, typeof(Gui2LevelButton));
		Host.Scenes.Child(buttons.gameObject, "Level5", typeof(Gui2LevelButton));

		buttons.Regenerate();

		Assert.Equal(new[] { "Level0", "Level1", "Level2", "Level3" }, buttons.Buttons.Select(b => b.name));
	}

	[Fact]
	public void StatuePiecesBuildsEachStatuesPartsFromStatueMeshes()
	{
		World.Reset();
		RunnerLevels.Reload();
		Host.Assets.Register();
		// The StatueMeshes instance is destroyed first, so Regenerate must still succeed without a
		// live instance.
		Object.DestroyImmediate(StatueMeshes.Instance);
		var pieces = new GameObject("StatuePieces").AddComponent<StatuePieces>();

		pieces.Regenerate();

		Assert.Equal(RunnerLevels.Statues.Count, pieces.Statues.Length);
		for (int s = 0; s < pieces.Statues.Length; s++)
		{
			Assert.Equal(RunnerLevels.Statues[s].Count, pieces.Statues[s].Parts.Length);
			// Parent names are one-based: statue index 0 sits under "Statue1".
			Assert.Equal("Statue" + (s + 1), pieces.Statues[s].Parts[0].transform.parent.name);
			Assert.Single(pieces.Statues[s].Parts.Last().GetComponentsInChildren<MeshRenderer>());
		}
	}

	[Fact]
	public void BezierGeneratorBuildsThePathThroughItsPoints()
	{
		World.Reset();
		var curves = new GameObject("Curves");
		Host.Scenes.Child(curves, "Point", typeof(CameraPathBezierControlPoint));
		var path = new GameObject("Path", typeof(MeshRenderer), typeof(CameraPathBezier), typeof(BezierMesh));
		var generator = path.AddComponent<BezierGenerator>();
		generator.Curves = curves;
		var points = new List<Vector3> { new Vector3(-5, 0, 0), new Vector3(20, 4, 0), new Vector3(45, 0, 0) };

		generator.GenerateFromPoints(points);

		var bezier = path.GetComponent<CameraPathBezier>();
		Assert.Equal(points, bezier.controlPoints.Select(p => p.transform.position));
		// With three points, the path at 0.5 is expected to land exactly on the middle point, (20,
		// 4, 0).
		Assert.Equal(points[1], bezier.GetPathPosition(0.5f));
		// The test expects the mesh's vertices to come in 50 pairs.
		Assert.Equal(50 * 2, path.GetComponent<MeshFilter>().mesh.vertices.Length);
	}

	[Fact]
	public void MainAudioPlaysNamedSoundAndFadesMixerOverGameTime()
	{
		World.Boot();
		AudioSource source = MainAudio.PlaySound("SFX Button");

		Assert.True(source.isPlaying);
		Assert.Equal("SFX Button", source.clip.name);
		MainAudio.FadeOut("musicFadeVolume", 0.3f);
		AudioMixer mixer = Object.FindObjectOfType<MainAudio>().Mixer;
		float value;
		// The first check expects the fade to be partway, between -50 and -30; after twelve more
		// steps it must have settled at exactly -80.
		Engine.Step(9);
		Assert.True(mixer.GetFloat("musicFadeVolume", out value) && value < -30 && value > -50);
		Engine.Step(12);
		Assert.True(mixer.GetFloat("musicFadeVolume", out value) && value == -80);
	}
}

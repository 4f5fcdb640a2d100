/*
 * Registers the boot, loading and game scenes under indices 0 to 2, then every prefab and the
 * low-quality atlas reference sprites; Player.Start calls Register once per process. Loading
 * builds a camera and a Loader whose steps run in order: definitions, low-quality atlases, then a
 * LoadScene to "Game".
 */
using UnityEngine;

/// <summary>
/// The scenes Unity's editor would hold: 0 boots, 1 loads the definitions, "Game" plays.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		Host.RegisterScene(0, "Boot", Boot);
		Host.RegisterScene(1, "Loading", Loading);
		Host.RegisterScene(2, "Game", Game);
		Prefabs.Register();
		foreach (string atlas in new string[] { "LargeUIAtlas", "TileAtlas", "UIAtlas" })
		{
			string name = atlas;
			Host.RegisterPrefab("Textures/LowQualityAtlases/" + name + "ReferenceSprite", delegate()
			{
				GameObject go = new GameObject(name + "ReferenceSprite");
				tk2dSpriteCollectionData collection = go.AddComponent<tk2dSpriteCollectionData>();
				// Each reference sprite's collection uses the material at "Textures/" plus the
				// atlas name, and that material's main texture.
				collection.materials = new Material[] { Resources.Load<Material>("Textures/" + name) };
				collection.textures = new Texture[] { collection.materials[0].mainTexture };
				go.AddComponent<tk2dSprite>().Collection = collection;
				return go;
			});
		}
	}

	static void Boot()
	{
		new GameObject("TTCommon").AddComponent<TTCommon>();
		GameObject orientation = new GameObject("OrientationManager");
		orientation.AddComponent<OrientationManager>();
		orientation.AddComponent<OrientationManagerHelper>();
		new GameObject("AndroidResolutionHack").AddComponent<AndroidResolutionHack>();
	}

	public static GameObject Camera()
	{
		GameObject camera = new GameObject("Camera");
		camera.tag = "MainCamera";
		camera.transform.localPosition = new Vector3(0, 0, -100);
		// The main camera sits at z -100 with an orthographic size of 512.
		camera.AddComponent<Camera>().orthographicSize = 512;
		camera.AddComponent<UICamera>();
		return camera;
	}

	static void Loading()
	{
		Camera();
		GameObject go = new GameObject("Loader");
		LoadScene game = go.AddComponent<LoadScene>();
		game.scene = "Game";
		Build.Add<Loader>(go, delegate(Loader loader)
		{
			loader.steps = new LoadProgress[] { go.AddComponent<LoadDefinitions>(), go.AddComponent<LoadLowQualityAtlases>(), game };
		});
	}

	static void Game()
	{
		GameScene.Create();
	}
}

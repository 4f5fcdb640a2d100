using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefabs Unity's editor would hold, under the paths the game loads them from. The items'
/// and collections' art is a blank sprite.
/// </summary>
public static class Prefabs
{
	public static void Register()
	{
		TextAsset definitions = (TextAsset)Resources.Load("SSFDefaults/CollectionsDefinitions", typeof(TextAsset));
		foreach (object entry in (List<object>)Json.Decode(definitions.text))
		{
			Collection collection = Json.Deserialize<Collection>((Dictionary<string, object>)entry);
			Art(collection.icon);
			foreach (Item item in collection.items)
			{
				Art(item.prefab);
				Art(item.prefab2);
				Art(item.lockedPrefab);
			}
		}

		Host.RegisterPrefab("Prefabs/ItemFrame", delegate()
		{
			ItemFrame frame = Build.Add<ItemFrame>(new GameObject("ItemFrame"));
			frame.rescueIndicator.SetActive(false);
			return frame.gameObject;
		});
	}

	/// <summary>
	/// A blank sprite prefab: its sprite is a child of the root, as the item cells expect.
	/// </summary>
	static void Art(string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			return;
		}
		Host.RegisterPrefab(path, delegate()
		{
			GameObject root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			Build.Object("Sprite", root).AddComponent<tk2dSprite>().SetSprite(root.name);
			return root;
		});
	}
}

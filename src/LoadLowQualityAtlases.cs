/*
 * Swaps three texture atlases to low-quality textures as a loading step. For each reference-sprite
 * prefab it finds the collection behind its first sprite, puts the matching texture on the
 * collection's first material and texture slot, and unloads the old texture. It yields one frame
 * per atlas and sets isDone at the end.
 */
using System.Collections;
using UnityEngine;

public class LoadLowQualityAtlases : LoadProgress
{
	public override void Load ()
	{
		StartCoroutine (LoadAtlases ());
	}
	
	IEnumerator LoadAtlases ()
	{
		// The two arrays are paired by index: prefab i takes texture i.
		string[] referenceSprites = new string[3] {"Textures/LowQualityAtlases/LargeUIAtlasReferenceSprite", "Textures/LowQualityAtlases/TileAtlasReferenceSprite", "Textures/LowQualityAtlases/UIAtlasReferenceSprite"};
		string[] textures = new string[3] {"Textures/LowQualityAtlases/LargeUIAtlasTextureLQ", "Textures/LowQualityAtlases/TileAtlasTextureLQ", "Textures/LowQualityAtlases/UIAtlasTextureLQ"};

		for (int i = 0; i < referenceSprites.Length; i++)
		{
			GameObject spritePrefab = (GameObject)Resources.Load (referenceSprites[i]);
			tk2dBaseSprite[] sprites = spritePrefab.GetComponentsInChildren<tk2dBaseSprite> (true);
			
			// A prefab without sprites is skipped and yields no frame.
			if (sprites.Length > 0)
			{
				tk2dBaseSprite sprite = sprites[0];
				tk2dSpriteCollectionData collection = sprite.Collection;
				
				Material material = collection.materials[0];
				
				Texture2D oldTexture = (Texture2D)material.mainTexture;
				Texture2D newTexture = (Texture2D)Resources.Load (textures[i], typeof(Texture2D));

				// The swap happens only when the textures differ, so a repeat run never unloads
				// the texture already in use.
				if (oldTexture != newTexture)
				{
					material.mainTexture = newTexture;
					collection.textures[0] = newTexture;
					
					Resources.UnloadAsset (oldTexture);
					DestroyImmediate (oldTexture);
				}
				
				oldTexture = null;
				newTexture = null;

				material = null;

				yield return null;
			}
		}
		
		isDone = true;
	}
	
	public override float GetProgress ()
	{
		return progress;
	}

	public override bool HasMessage ()
	{
		return false;
	}

	public override string GetMessage ()
	{
		return string.Empty;
	}
	
	public override bool IsDone ()
	{
		return isDone;
	}
}

/*
 * Reads commands from standard input, one line at a time, and runs each against the live scene
 * until the input ends. Run trims each line, skips blanks and '#' lines, splits the rest on spaces
 * and hands the words to Execute, which picks the command by its first word. Tap and Drag press
 * the object, call Host.Step between moves, then release it. Show prints the tree of active
 * objects with the same NAME#N paths that Find accepts, so a path copied from Show's output can be
 * passed to tap or drag. Any exception from a line is logged, and reading carries on with the next
 * line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The device's side of a run: commands typed on standard input, one a line, until the end of
/// input. A bad line prints why and the run goes on.
/// </summary>
public static class Commands
{
	public static void Run(TextReader input)
	{
		string line;
		// ReadLine returns null only at the end of input, and that ends the run.
		while ((line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			try
			{
				// RemoveEmptyEntries folds runs of spaces, so "swipe  3 4 right" still gives four
				// words. A trimmed non-empty line always yields at least one word, so words[0]
				// exists.
				Execute(line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			}
			catch (Exception e)
			{
				// Missing words (an index out of range), unparsable numbers and unknown names all
				// end up here with their message, and the loop goes on.
				Host.log("bad line '" + line + "': " + e.Message);
			}
		}
	}

	public static void Execute(string[] words)
	{
		switch (words[0])
		{
			case "wait":
				// Invariant culture makes "0.5" parse the same whatever the machine's locale.
				Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "show":
				// With no path, Show prints every root. TrimEnd drops the final newline before
				// logging.
				Host.log(Show(words.Length > 1 ? Find(words[1]) : null).TrimEnd());
				break;
			case "tap":
				Tap(Find(words[1]));
				break;
			case "drag":
				Drag(Find(words[1]), new Vector2(Number(words[2]), Number(words[3])));
				break;
			case "back":
				Input.PressKey(KeyCode.Escape);
				Host.Step();
				break;
			case "pause":
			case "resume":
				Host.Pause(words[0] == "pause");
				break;
			case "rotate":
				Host.Rotate(words[1] == "landscape");
				Host.Step();
				break;
			case "board":
				Host.log(Board());
				break;
			case "swipe":
				// The fifth word is optional; "swipe 3 4 right" moves one square.
				Swipe(int.Parse(words[1]), int.Parse(words[2]), words[3], words.Length > 4 ? int.Parse(words[4]) : 1);
				break;
			case "offline":
			case "online":
				Host.SetReachability(words[0] == "online" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
				break;
			case "permission":
				AndroidPermissionsWrapper.userGrants = words[1] == "grant";
				AndroidPermissionsWrapper.Instance.Forget();
				break;
			default:
				throw new ArgumentException("unknown command");
		}
	}

	static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	public static void Tap(GameObject target)
	{
		InView(target);
		UICamera.Press(target);
		// Pressing and releasing in separate steps gives the UI one frame with the press held.
		Host.Step();
		UICamera.Release(target);
		Host.Step();
	}

	/// <summary>
	/// Press, then the finger moves by delta screen pixels over ten frames, then release.
	/// </summary>
	public static void Drag(GameObject target, Vector2 delta)
	{
		InView(target);
		UICamera.Press(target);
		Host.Step();
		for (int i = 0; i < 10; i++)
		{
			// The delta is split evenly, so a drag of (200, 0) is ten moves of (20, 0).
			UICamera.Drag(target, delta / 10f);
			Host.Step();
		}
		UICamera.Release(target);
		Host.Step();
	}

	/// <summary>
	/// A finger reaches only what the camera shows.
	/// </summary>
	static void InView(GameObject target)
	{
		Camera camera = Camera.main;
		Vector3 offset = target.transform.position - camera.transform.position;
		// For an orthographic camera, orthographicSize is half the view's height in world units
		// and times aspect it is half the width; the test compares the object's world offset from
		// the camera against those half-extents.
		if (Mathf.Abs(offset.x) > camera.orthographicSize * camera.aspect || Mathf.Abs(offset.y) > camera.orthographicSize)
		{
			throw new ArgumentException(target.name + " is not in the camera's view");
		}
	}

	/// <summary>
	/// The match board, top row first, each tile by its type's first two letters.
	/// </summary>
	public static string Board()
	{
		if (Map.Instance == null)
		{
			throw new ArgumentException("no match board");
		}
		StringBuilder text = new StringBuilder();
		// Rows count down so row 0, the bottom one, prints last; each line starts with its row
		// number.
		for (int row = Map.maxRow - 1; row >= 0; row--)
		{
			text.Append(row);
			for (int col = 0; col < Map.maxCol; col++)
			{
				MatchItem item = Map.Instance.GetSquare(row, col).item;
				// Empty squares print "..", so every cell is two characters wide and the columns
				// line up.
				text.Append(' ').Append(item == null ? ".." : item.type.ToString().Substring(0, 2));
			}
			text.Append('\n');
		}
		return text.ToString().TrimEnd();
	}

	/// <summary>
	/// Drags the tile at (row, col) by count squares; row 0 is the bottom row.
	/// </summary>
	public static void Swipe(int row, int col, string direction, int count)
	{
		Square square = Map.Instance.GetSquare(row, col);
		if (square == null || square.item == null)
		{
			throw new ArgumentException("no tile at " + row + " " + col);
		}
		Vector2 step;
		switch (direction)
		{
			case "up":
				step = new Vector2(0, 1);
				break;
			case "down":
				step = new Vector2(0, -1);
				break;
			case "left":
				step = new Vector2(-1, 0);
				break;
			case "right":
				step = new Vector2(1, 0);
				break;
			default:
				throw new ArgumentException("direction is up, down, left or right");
		}
		// Screen.height / (2 * orthographicSize) is pixels per world unit, scaled by the item
		// parent's world scale. With SQUARE_WIDTH 100, height 1024, size 512 and scale 1, one
		// square is 100 pixels, so "right" with count 2 drags by (200, 0).
		float pixels = Map.SQUARE_WIDTH * Screen.height / (2f * Camera.main.orthographicSize) * Map.Instance.itemParent.lossyScale.x;
		Drag(square.item.itemObject.gameObject, step * (count * pixels));
	}

	/// <summary>
	/// A root object's name, then child names, joined by '/'; NAME#N is the N-th of the siblings
	/// named NAME.
	/// </summary>
	public static GameObject Find(string path)
	{
		Transform found = null;
		foreach (string part in path.Split('/'))
		{
			int hash = part.LastIndexOf('#');
			// A '#' at index 0 is kept as part of the name, because only hash > 0 splits it off;
			// "Left#3" gives name "Left" and n 3.
			string name = hash > 0 ? part.Substring(0, hash) : part;
			int n = hash > 0 ? int.Parse(part.Substring(hash + 1)) : 1;
			// n drops only on a name match, so the predicate accepts the n-th sibling with that
			// name. On the first part found is null, so the search starts from the active roots.
			found = Children(found).Find(delegate(Transform t) { return t.name == name && --n == 0; });
			if (found == null)
			{
				throw new ArgumentException("no object at " + path);
			}
		}
		return found.gameObject;
	}

	/// <summary>
	/// A parent's children, or without one the active root objects.
	/// </summary>
	static List<Transform> Children(Transform parent)
	{
		List<Transform> children = new List<Transform>();
		if (parent != null)
		{
			foreach (Transform child in parent)
			{
				children.Add(child);
			}
		}
		else
		{
			foreach (GameObject root in Host.Roots())
			{
				if (root.activeInHierarchy)
				{
					children.Add(root.transform);
				}
			}
		}
		return children;
	}

	/// <summary>
	/// "#N" after the second and later of same-named siblings, as Find takes it.
	/// </summary>
	static string Index(Transform t)
	{
		// This counts same-named siblings up to and including t. The third "Left" gets "#3", and a
		// lone or first one gets no suffix, which Find reads as n = 1.
		int n = 0;
		foreach (Transform sibling in Children(t.parent))
		{
			if (sibling.name == t.name)
			{
				n++;
			}
			if (sibling == t)
			{
				break;
			}
		}
		return n > 1 ? "#" + n : string.Empty;
	}

	public static string Show(GameObject root)
	{
		StringBuilder text = new StringBuilder();
		if (root != null)
		{
			Show(root.transform, 0, text);
		}
		else
		{
			foreach (GameObject go in Host.Roots())
			{
				Show(go.transform, 0, text);
			}
		}
		return text.ToString();
	}

	static void Show(Transform t, int depth, StringBuilder text)
	{
		// An inactive object is skipped along with its whole subtree.
		if (!t.gameObject.activeSelf)
		{
			return;
		}
		text.Append(new string(' ', depth * 2)).Append(t.name).Append(Index(t));
		foreach (Component c in t.GetComponents<Component>())
		{
			text.Append(Describe(c));
		}
		text.Append('\n');
		foreach (Transform child in t)
		{
			Show(child, depth + 1, text);
		}
	}

	static string Describe(Component c)
	{
		// Each component prints at most one tag, chosen in this order: playing audio, translucent
		// sprite, non-empty label, progress bar, named sprite.
		tk2dTextMesh label = c as tk2dTextMesh;
		tk2dUIProgressBar bar = c as tk2dUIProgressBar;
		tk2dBaseSprite sprite = c as tk2dBaseSprite;
		AudioSource audio = c as AudioSource;
		if (audio != null && audio.isPlaying)
		{
			return " [audio " + audio.clip.name + " " + audio.volume.ToString("0.00", CultureInfo.InvariantCulture) + "]";
		}
		if (sprite != null && sprite.color.a < 1f)
		{
			// With an empty sprite name, TrimStart leaves "<alpha 0.50>" rather than a leading
			// space.
			return " <" + (sprite.CurrentSpriteName + " alpha ").TrimStart() + sprite.color.a.ToString("0.00", CultureInfo.InvariantCulture) + ">";
		}
		if (label != null && label.text.Length > 0)
		{
			return " \"" + label.text.Replace("\n", "\\n") + "\"";
		}
		if (bar != null)
		{
			return " [bar " + bar.Value.ToString("0.00", CultureInfo.InvariantCulture) + "]";
		}
		if (sprite != null && sprite.CurrentSpriteName.Length > 0)
		{
			return " <" + sprite.CurrentSpriteName + ">";
		}
		return string.Empty;
	}
}

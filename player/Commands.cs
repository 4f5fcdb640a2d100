using System;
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
		while ((line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			try
			{
				Execute(line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			}
			catch (Exception e)
			{
				Host.log("bad line '" + line + "': " + e.Message);
			}
		}
	}

	public static void Execute(string[] words)
	{
		switch (words[0])
		{
			case "wait":
				Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "show":
				Host.log(Show(words.Length > 1 ? Find(words[1]) : null).TrimEnd());
				break;
			default:
				throw new ArgumentException("unknown command");
		}
	}

	/// <summary>
	/// A root object's name, then child names, joined by '/'.
	/// </summary>
	public static GameObject Find(string path)
	{
		string[] parts = path.Split(new char[] { '/' }, 2);
		foreach (GameObject root in Host.Roots())
		{
			if (root.name == parts[0] && root.activeInHierarchy)
			{
				Transform found = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
				if (found != null)
				{
					return found.gameObject;
				}
			}
		}
		throw new ArgumentException("no object at " + path);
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
		if (!t.gameObject.activeSelf)
		{
			return;
		}
		text.Append(new string(' ', depth * 2)).Append(t.name);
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
		tk2dTextMesh label = c as tk2dTextMesh;
		tk2dUIProgressBar bar = c as tk2dUIProgressBar;
		tk2dBaseSprite sprite = c as tk2dBaseSprite;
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

using System.Reflection;
using UnityEngine;

/// <summary>
/// What an NGUI button message does in the editor: a tap on the object calls a method on the
/// target, or a static method of the game's when the target is left empty.
/// </summary>
public class ButtonMessage : MonoBehaviour
{
	public Component target;
	public string method;
	public string argument;

	void OnClick()
	{
		if (target != null)
		{
			target.SendMessage(method, argument, SendMessageOptions.RequireReceiver);
			return;
		}
		int dot = method.LastIndexOf('.');
		MethodInfo call = typeof(TTCommon).Assembly.GetType(method.Substring(0, dot)).GetMethod(method.Substring(dot + 1));
		call.Invoke(null, call.GetParameters().Length == 1 ? new object[] { argument } : null);
	}
}

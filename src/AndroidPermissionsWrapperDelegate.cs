/*
 * Receives the Java permission-result callback and passes the message by reflection to the
 * non-public OnRequestPermissionsResult method of the wrapper singleton. If that method is not
 * found, the call does nothing.
 */
using System.Reflection;
using UnityEngine;

internal class AndroidPermissionsWrapperDelegate : AndroidJavaProxy {
	public AndroidPermissionsWrapperDelegate() : base("com.tabtale.androidpermissionswrapper.AndroidPermissionsWrapperDelegate") { }
	
	public void onRequestPermissionsResult(string message) {
		MethodInfo method = AndroidPermissionsWrapper.Instance.GetType().GetMethod("OnRequestPermissionsResult", BindingFlags.Instance | BindingFlags.NonPublic);
		if (method != null) {
			method.Invoke(AndroidPermissionsWrapper.Instance, new object[] { message });
		}
	}
}

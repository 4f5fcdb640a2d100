/*
 * Registers an image file with the Android media store through JNI so that it is listed as a PNG.
 * SaveToPhotos reads the column names from the platform classes and fills a ContentValues with the
 * title, description, timestamps, MIME type and path. It then removes any media row for that path
 * and inserts a new one. IsStringNull filters out column names the platform does not supply, and
 * Timestamp gives the current Unix seconds.
 */
using System;
using System.IO;
using UnityEngine;

public class AndroidPhotoSave{ 
	/// <summary>
	/// Registers the file at path in the media store as a PNG. The same moment fills all three
	/// date columns, DATE_TAKEN in milliseconds and the other two in seconds.
	/// </summary>
	public static void SaveToPhotos(string path, string title, string displayName, string description) {
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
		AndroidJavaClass mediaStoreImageMedia = new AndroidJavaClass("android.provider.MediaStore$Images$Media");
		AndroidJavaClass mediaColumns = new AndroidJavaClass("android.provider.MediaStore$MediaColumns");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject contentResolver = activity.Call<AndroidJavaObject>("getContentResolver");

		AndroidJavaObject ContentValues = new AndroidJavaObject("android.content.ContentValues");

		// The seconds value is boxed as a Java Integer for DATE_ADDED and DATE_MODIFIED.
		// DATE_TAKEN needs a Long because milliseconds outgrow int: 1,000,000,000 seconds becomes
		// 1,000,000,000,000.
		AndroidJavaObject integerObject = new AndroidJavaObject("java.lang.Integer", Timestamp());
		AndroidJavaObject millisecondsObject = new AndroidJavaObject("java.lang.Long", Timestamp() * 1000L);
		AndroidJavaObject uri = null;

		try {
			string TITLE         = mediaStoreImageMedia.GetStatic<string>("TITLE");
			string DISPLAY_NAME  = mediaStoreImageMedia.GetStatic<string>("DISPLAY_NAME");
			string DESCRIPTION   = mediaStoreImageMedia.GetStatic<string>("DESCRIPTION");
			string DATE_ADDED    = mediaStoreImageMedia.GetStatic<string>("DATE_ADDED");
			string DATE_TAKEN    = mediaStoreImageMedia.GetStatic<string>("DATE_TAKEN");
			string DATE_MODIFIED = mediaStoreImageMedia.GetStatic<string>("DATE_MODIFIED");
			string MIME_TYPE     = mediaStoreImageMedia.GetStatic<string>("MIME_TYPE");
			string DATA          = mediaColumns.GetStatic<string>("DATA");

			// Each column is written only when its name is usable, so a field the platform lacks
			// is skipped rather than stored under a bad key.
			if (!IsStringNull(TITLE))         ContentValues.Call("put", TITLE, title);
			if (!IsStringNull(DISPLAY_NAME))  ContentValues.Call("put", DISPLAY_NAME, displayName);
			if (!IsStringNull(DESCRIPTION))   ContentValues.Call("put", DESCRIPTION, description);
			if (!IsStringNull(DATE_ADDED))    ContentValues.Call("put", DATE_ADDED, integerObject);
			if (!IsStringNull(DATE_TAKEN))    ContentValues.Call("put", DATE_TAKEN, millisecondsObject);
			if (!IsStringNull(DATE_MODIFIED)) ContentValues.Call("put", DATE_MODIFIED, integerObject);
			if (!IsStringNull(MIME_TYPE))       ContentValues.Call("put", MIME_TYPE, "image/png");
			if (!IsStringNull(DATA))          ContentValues.Call("put", DATA, path);                      

            // Android wont let us update a file without changing its name
            string path_tmp = path + "_temp";
            // The delete runs while the file carries the temporary name, and it matches rows by
            // the original path. The file is moved back before the new row is inserted, and if a
            // move throws, the finally block still releases the Java objects.
            File.Move(path, path_tmp);

            // Delete existing file from media db if exists
            uri = mediaStoreImageMedia.GetStatic<AndroidJavaObject>("EXTERNAL_CONTENT_URI");
            contentResolver.Call<int>("delete", uri, DATA + "=?", new string[] { path });

            File.Move(path_tmp, path);              

            contentResolver.Call<AndroidJavaObject>("insert", uri, ContentValues);
        } finally {
			unityPlayer.Dispose();
			mediaStoreImageMedia.Dispose();
            mediaColumns.Dispose();
            activity.Dispose();
            contentResolver.Dispose();
			ContentValues.Dispose();
			integerObject.Dispose();
			millisecondsObject.Dispose();
			if (uri != null) uri.Dispose();
		}
	}
	/// <summary>
	/// Treats null, empty, or any name containing "null" in any letter case as absent.
	/// </summary>
	static bool IsStringNull(string s) {
		if(s == null) return true;
		if (s.Length == 0) return true;
		if (s.ToLower().Contains("null")) return true;
		return false;
	}
	/// <summary>
	/// Gives whole seconds since the Unix epoch in UTC, truncated to int.
	/// </summary>
	static int Timestamp() {
		DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		return (int) (DateTime.UtcNow - epochStart).TotalSeconds;   
	} 

}

/*
 * Reads and writes whole text files under the app's persistent data directory, optionally inside a
 * subfolder; a null or empty folder name means the base directory itself. Reads turn failures into
 * a warning and a null result, while writes create the subfolder on demand and let file errors
 * reach the caller.
 */
using UnityEngine;
using System.IO;

public class TextFileHelper  {
	
    private static readonly string textFileBasePath = Application.persistentDataPath;

    public static string ReadFile(string fileName) {
        return ReadFile(fileName, null);
    }

    /// <summary>
    /// A null fileName throws from Path.Combine before the try; after that, a missing file yields
    /// null while an empty file yields an empty string.
    /// </summary>
    public static string ReadFile(string fileName, string folderName) {
        string text = null;
        string filePath = null;
        
        if (string.IsNullOrEmpty(folderName)) {
            filePath = Path.Combine(textFileBasePath, fileName);
        }
        else {
            string dirPath = Path.Combine(textFileBasePath, folderName);
            filePath = Path.Combine(dirPath, fileName);
        }
        
        try {
            text = File.ReadAllText(filePath);
        }
        catch(System.Exception ex) {
            if (ex != null) {
                Debug.LogWarning("TextFileHelper: ReadFile exception: " + ex.Message);
            }
            text = null;
        }
        
        return text;
    }

    public static void WriteFile(string text, string fileName) {
        WriteFile(text, fileName, null);
    }

    /// <summary>
    /// Null text or an empty name returns without writing; an existing file is overwritten.
    /// </summary>
    public static void WriteFile(string text, string fileName, string folderName) {
        if (text == null || string.IsNullOrEmpty(fileName)) {
            return;
        }
        
        string filePath = null;
        
        if (string.IsNullOrEmpty(folderName)) {
            filePath = Path.Combine(textFileBasePath, fileName);
        }
        else {
            string dirPath = Path.Combine(textFileBasePath, folderName);
            filePath = Path.Combine(dirPath, fileName);
            
            if (!Directory.Exists(dirPath)) {
                Directory.CreateDirectory(dirPath);
            }
        }
        
        File.WriteAllText(filePath, text);
    }
}

/*
 * String helpers that turn absolute file paths into project-relative Assets paths and strip
 * folders and extensions from a path.
 */
using UnityEngine;

public static class FilePaths {
	public static string spawnerPrefab = "Assets/Characters/Spawner.prefab";

	public static string MakePathRelative(string absolutePath) {
		string subString = Application.dataPath;
		// dataPath uses forward slashes, so it is switched to backslashes to match absolutePath; a
		// path without that prefix is returned unchanged.
		subString = subString.Replace('/', '\\');
		int indexOf = absolutePath.IndexOf(subString);
		if(indexOf >= 0) {
			return "Assets" + absolutePath.Remove(indexOf, subString.Length);
		}
		
		return absolutePath; //if no substring is found
	}

	public static string GetFileNameFromPath(string path) {
		// For Assets/Characters/Spawner.prefab, everything through the last slash goes first, then
		// the last dot onward, leaving Spawner.
		path = RemoveFromLastIndex(path, '/', -1);
		path = RemoveFromLastIndex(path, '.');
		return path;
	}
	
	static string RemoveFromLastIndex(string s, char c, int removeDir = 1) {
		int i = s.LastIndexOf(c);
		if(i >= 0) {
			if(removeDir == 1) 
				s = s.Remove(i, s.Length - i);
			else 
				s = s.Remove(0, i+1);
		}
		return s;
	}
}

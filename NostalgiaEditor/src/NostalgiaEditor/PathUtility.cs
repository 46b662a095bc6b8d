namespace NostalgiaEditor
{
	using System.IO;
    using UnityEngine;

	public static class PathUtility
	{
		/// <summary>
		/// Unity asset paths use '/' on every platform, so every result here is converted to it.
		/// </summary>
		public static readonly char UnityDirectorySeparatorChar = '/';
		
		/// <summary>
		/// Changes the directory separator in the path to <see cref="UnityDirectorySeparatorChar"/>
		/// </summary>
		public static string ChangeDirectorySeparator(string path)
		{
			// Nothing changes where the platform separator is already '/'. A null path passes
			// through as null.
			if (Path.DirectorySeparatorChar != UnityDirectorySeparatorChar)
			{
				path = path?.Replace(Path.DirectorySeparatorChar, UnityDirectorySeparatorChar);
			}
			return path;
		}
		
		/// <summary>
		/// Unity version of <see cref="Path.Combine(string,string)"/>
		/// </summary>
		public static string Combine(string path1, string path2)
		{
			return ChangeDirectorySeparator(Path.Combine(path1, path2));
		}

		/// <summary>
		/// Unity version of <see cref="Path.Combine(string[])"/>
		/// </summary>
		public static string Combine(params string[] paths)
		{
			// Null or empty input gives an empty string instead of throwing.
			if (paths == null || paths.Length == 0)
			{
				return string.Empty;
			}

			// A single element is returned with only its separators converted. As with
			// Path.Combine, a rooted later element discards everything before it.
			var path = paths[0];
			for (int i = paths.Length, j = 1; j < i; ++j)
			{
				path = Path.Combine(path, paths[j]);
			}
			return ChangeDirectorySeparator(path);
		}

		/// <summary>
		/// Unity version of <see cref="Path.GetDirectoryName(string)"/>
		/// </summary>
		public static string GetDirectoryName(string path)
		{
			// Path.GetDirectoryName gives null for a root or null path, and that null is passed
			// through.
			path = Path.GetDirectoryName(path);
			return ChangeDirectorySeparator(path);
		}
		
	}
}

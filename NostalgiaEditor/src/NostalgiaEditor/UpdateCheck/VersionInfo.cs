/*
 * Serializable version record holding a build type, with string fields that default to empty
 * rather than null.
 */
using System;

namespace NostalgiaEditor.UpdateCheck {
	[Serializable]
	public sealed class VersionInfo {
		public enum BuildType {
			Release,
			Patch,
			Trial,
			Beta
		}

		public BuildType buildType;
		public string version = String.Empty;
		public string baseVersion = String.Empty;
		public string storeURL = String.Empty;
		public string documentVersion = String.Empty;
	}
}

/*
 * Profiler sample that begins in the constructor and ends in Dispose, for use in a using block.
 */
using System;
using UnityEngine.Profiling;

namespace Nostalgia
{
	/// <summary>
	/// usingの間だけプロファイラのサンプルを取る
	/// </summary>
	public struct ProfilerScope : IDisposable
	{
		public ProfilerScope(string name)
		{
			Profiler.BeginSample(name);
		}

		public void Dispose()
		{
			Profiler.EndSample();
		}
	}
}

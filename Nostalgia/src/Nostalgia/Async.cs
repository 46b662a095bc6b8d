/*
 * Base for editor operations that change many cells across several frames: a subclass supplies
 * cellCount, ProcessCell and OnCompleted, and the caller keeps stepping the enumerator returned by
 * Process. Each step handles one batch of cells and then yields, so progress, GetInfo and
 * discontinuable can be read between steps. Discontinue stops further batches, but OnCompleted
 * still runs afterwards.
 */
using System.Collections;
using Localization;

namespace Nostalgia
{
	/// <summary>
	/// セル単位の処理を一定数ずつ進める非同期処理。Process()を最後まで回すと完了する。
	/// </summary>
	public abstract class Async
	{
		/// <summary>
		/// Cells per step: with 150 cells, Process runs batches of 64, 64 and 22, yielding after
		/// each one.
		/// </summary>
		private const int k_BatchSize = 64;

		private readonly string _Title;
		private readonly string _UndoName;
		private int _ProcessedCount;
		private bool _IsDiscontinued;
		private bool _Discontinuable;

		protected readonly Map map;

		protected Async(Map map, string title, string undoName)
		{
			this.map = map;
			_Title = title;
			_UndoName = undoName;
		}

		public string title
		{
			get { return _Title; }
		}

		/// <summary>
		/// 中断できるか (セルの処理中のみ。最後のオートタイル更新は中断できない)
		/// </summary>
		public bool discontinuable
		{
			get { return _Discontinuable; }
		}

		public float progress
		{
			// For example, 64 of 150 cells processed gives about 0.43.
			get { return (float)_ProcessedCount / cellCount; }
		}

		protected abstract int cellCount { get; }

		protected abstract void ProcessCell(int index);

		protected abstract void OnCompleted();

		public string GetInfo()
		{
			return string.Format(StringTable.GetString100(), _Title, _ProcessedCount, cellCount);
		}

		public IEnumerator Process()
		{
			ComponentUtility.SetCurrentGroupName(_UndoName);

			_Discontinuable = true;
			while (_ProcessedCount < cellCount && !_IsDiscontinued)
			{
				for (int end = System.Math.Min(_ProcessedCount + k_BatchSize, cellCount); _ProcessedCount < end; _ProcessedCount++)
					ProcessCell(_ProcessedCount);

				yield return null;
			}
			_Discontinuable = false;

			OnCompleted();
		}

		public void Discontinue()
		{
			_IsDiscontinued = true;
		}
	}
}

/*
 * Marker attributes that describe how types and members appear in generated documentation. A class
 * can carry a menu name and a manual page path, a field or property can carry an order and a label
 * (methods an order only), and anything can be marked to leave it out. Each attribute allows only
 * one use per target, and its value is a readonly field set by the constructor.
 */
using System;

namespace Nostalgia.Internal
{
	/// <summary>
	/// ドキュメントのメニューに載せる名前
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class DocumentMenuAttribute : Attribute
	{
		public readonly string menuName;

		public DocumentMenuAttribute(string menuName)
		{
			this.menuName = menuName;
		}
	}

	/// <summary>
	/// ドキュメントのマニュアルページのパス
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class DocumentManualAttribute : Attribute
	{
		public readonly string path;

		public DocumentManualAttribute(string path)
		{
			this.path = path;
		}
	}

	/// <summary>
	/// ドキュメントでの並び順
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false)]
	public sealed class DocumentOrderAttribute : Attribute
	{
		public readonly int order;

		public DocumentOrderAttribute(int order)
		{
			this.order = order;
		}
	}

	/// <summary>
	/// ドキュメントに表示する名前
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class DocumentLabelAttribute : Attribute
	{
		public readonly string label;

		public DocumentLabelAttribute(string label)
		{
			this.label = label;
		}
	}

	/// <summary>
	/// ドキュメントに載せない
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class HideInDocumentAttribute : Attribute
	{
	}
}

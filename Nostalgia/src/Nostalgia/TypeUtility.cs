/*
 * Thin static wrappers over Type.IsAssignableFrom and Type.IsSubclassOf that take both types as
 * arguments.
 */
using System;

namespace Nostalgia
{
	public static class TypeUtility
	{
		public static bool IsAssignableFrom(Type type, Type c)
		{
			return type.IsAssignableFrom(c);
		}

		public static bool IsSubclassOf(Type type, Type c)
		{
			return type.IsSubclassOf(c);
		}
	}
}

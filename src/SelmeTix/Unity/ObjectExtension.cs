/*
 * Type-test extensions on any object; null gives false for Is and true for IsNot.
 */
namespace SelmeTix.Unity
{
	public static class ObjectExtension
	{
        public static bool Is<T>(this object obj)
        {
            return obj is T;
        }

        public static bool IsNot<T>(this object obj)
        {
            return !(obj is T);
        }
	}
}

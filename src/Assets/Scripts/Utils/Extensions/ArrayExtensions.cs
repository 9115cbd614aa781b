/*
 * Gives arrays a List-style ForEach that calls the action on each element in index order.
 */
namespace Selririx.Moefan.Utils.Extensions
{
    using System;

    public static class ArrayExtensions
    {
        public static void ForEach<T>(this T[] array, Action<T> action)
        {
            foreach (T value in array)
            {
                action(value);
            }
        }
    }
}

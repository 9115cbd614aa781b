namespace Selririx.Moefan.Utils.Extensions
{
    using System;

    public static class ArrayExtensions
    {
        public static void ForEach<T>(this T[] array, Action<T> action)
        {
<<<<<<< HEAD
            foreach (T e in array)
            {
                action(e);
=======
            foreach (T value in array)
            {
                action(value);
>>>>>>> data
            }
        }
    }
}

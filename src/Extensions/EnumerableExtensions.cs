using System;
using System.Collections.Generic;
using System.Linq;

namespace Extensions
{
    public static class EnumerableExtensions
    {
        static Random random = new Random();

        public static T Random<T>(this IEnumerable<T> sequence)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException();
            }

            if (!sequence.Any())
            {
                throw new ArgumentException("The sequence is empty.");
            }

            // If it's a list we don't need to iterate, just pick a random one.
            if (sequence is ICollection<T>)
            {
                ICollection<T> list = (ICollection<T>)sequence;
                return list.ElementAt(random.Next(list.Count));
            }

            // Otherwise gradually reduce the probability to pick the current element as we go.
            int i = 1;
            T result = default(T);
            foreach (T elem in sequence)
            {
                if (random.Next(i++) == 0)
                {
                    result = elem;
                }
            }
            return result;
        }

        public static T RandomOrDefault<T>(this IEnumerable<T> sequence)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException();
            }

            if (!sequence.Any())
            {
                return default(T);
            }

            // If it's a list we don't need to iterate, just pick a random one.
            if (sequence is ICollection<T>)
            {
                ICollection<T> list = (ICollection<T>)sequence;
                return list.ElementAt(random.Next(list.Count));
            }

            // Otherwise gradually reduce the probability to pick the current element as we go.
            int i = 1;
            T result = default(T);
            foreach (T elem in sequence)
            {
                if (random.Next(i++) == 0)
                {
                    result = elem;
                }
            }
            return result;
        }
    }
}

/*
 * Orders boxed int values in ascending order for non-generic sorting that takes an IComparer.
 */
namespace MinoNix.AntiHook.RulesEditor
{
    using System.Collections;

    internal class IntComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            // Both arguments must be boxed ints, or the casts throw.
            if ((int) x < (int) y)
            {
                return -1;
            }
            if ((int) x > (int) y)
            {
                return 1;
            }
            return 0;
        }
    }
}

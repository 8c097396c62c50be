/*
 * Represents an int or positive infinity. Subtracting from infinity keeps infinity, and infinity
 * compares greater than any finite value but not greater than itself. Max and Clamp are built on
 * that comparison.
 */
using System.Globalization;

namespace Onyx
{
    /// <summary>
    /// An int that can also be positive infinity: infinity stays infinite under subtraction and
    /// compares above every finite value.
    /// </summary>
    public struct OnyxInt
    {
        private readonly int m_value;
        private readonly bool m_infinite;

        private OnyxInt(int value, bool infinite)
        {
            m_value = value;
            m_infinite = infinite;
        }

        public static OnyxInt PositiveInfinity
        {
            get { return new OnyxInt(0, true); }
        }

        public static implicit operator OnyxInt(int value)
        {
            return new OnyxInt(value, false);
        }

        public static OnyxInt operator -(OnyxInt a, OnyxInt b)
        {
            // Example: 5 - 3 gives 2, and infinity - 3 stays infinity.
            return a.m_infinite ? a : new OnyxInt(a.m_value - b.m_value, false);
        }

        public static bool operator >(OnyxInt a, OnyxInt b)
        {
            // Neither of two infinities is greater than the other, so both < and > return false
            // for them.
            return a.m_infinite ? !b.m_infinite : !b.m_infinite && a.m_value > b.m_value;
        }

        public static bool operator <(OnyxInt a, OnyxInt b)
        {
            return b > a;
        }

        public static OnyxInt Max(OnyxInt a, OnyxInt b)
        {
            return b > a ? b : a;
        }

        public static OnyxInt Clamp(OnyxInt value, OnyxInt min, OnyxInt max)
        {
            // Example: clamping 12 to 0..10 gives 10, and infinity clamped to a max of 10 also
            // gives 10.
            return value < min ? min : value > max ? max : value;
        }

        public string ToStringObfuscate()
        {
            // Infinity prints as the infinity sign; finite values print as invariant digits.
            return m_infinite ? "\u221E" : m_value.ToString(CultureInfo.InvariantCulture);
        }
    }
}

// Replacement for the outside library Keiwando.BigInteger: a whole number of any size, as a class, with the
// operations the game's scripts use. System.Numerics.BigInteger does the work.
using System;
using System.Globalization;
using N = System.Numerics;

namespace Keiwando.BigInteger
{
    public class BigInteger
    {
        private readonly N.BigInteger value;

        public BigInteger() { }

        public BigInteger(long value)
        {
            this.value = value;
        }

        /// <summary>The whole part of a number (rounded down).</summary>
        public BigInteger(double value)
        {
            this.value = new N.BigInteger(Math.Floor(value));
        }

        public BigInteger(string value)
        {
            this.value = N.BigInteger.Parse(value, CultureInfo.InvariantCulture);
        }

        private BigInteger(N.BigInteger value)
        {
            this.value = value;
        }

        public static implicit operator BigInteger(int value) => new BigInteger(value);

        public static BigInteger operator +(BigInteger a, BigInteger b) => new BigInteger(a.value + b.value);
        public static BigInteger operator -(BigInteger a, BigInteger b) => new BigInteger(a.value - b.value);
        public static BigInteger operator *(BigInteger a, BigInteger b) => new BigInteger(a.value * b.value);
        public static BigInteger operator /(BigInteger a, BigInteger b) => new BigInteger(N.BigInteger.Divide(a.value, b.value));
        public static bool operator >=(BigInteger a, BigInteger b) => a.value >= b.value;
        public static bool operator <=(BigInteger a, BigInteger b) => a.value <= b.value;
        public static bool operator <(BigInteger a, BigInteger b) => a.value < b.value;
        public static bool operator >(BigInteger a, BigInteger b) => a.value > b.value;

        public override string ToString() => value.ToString(CultureInfo.InvariantCulture);
    }
}

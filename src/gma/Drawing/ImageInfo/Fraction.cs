/*
 * Holds a rational number as an integer numerator and denominator, formats it for display and
 * combines values without reducing them.
 */
using System;

namespace gma.Drawing.ImageInfo
{
    public class Fraction
    {
        private int num;
        private int den = 1;

        public Fraction(int num, int den)
        {
            this.num = num;
            this.den = den;
        }
        /// <summary>
        /// Convert.ToInt32 throws OverflowException for values above int.MaxValue.
        /// </summary>
        public Fraction(uint num, uint den)
        {
            this.num = Convert.ToInt32(num);
            this.den = Convert.ToInt32(den);
        }
        /// <summary>
        /// The denominator keeps its field default of 1, so the value is a whole number.
        /// </summary>
        public Fraction(int num)
        {
            this.num = num;
        }
        public override string ToString()
        {
            if (den == 1)
            {
                return string.Format("{0}", num);
            }
            else
            {
                return string.Format("{0}/{1}", num, den);
            }
        }

        public int Numerator
        {

            get { return num; }
            set { num = value; }
        }

        public int Denumerator
        {

            get { return den; }
            set { den = value; }
        }


        /// <summary>
        /// Cross-multiplies without reducing: 1/2 + 1/2 gives 4/4, which ToString prints as 4/4
        /// rather than 1.
        /// </summary>
        public static Fraction operator +(Fraction a, Fraction b)
        {
            return new Fraction(a.num * b.den + b.num * a.den, a.den * b.den);
        }

        public static Fraction operator *(Fraction a, Fraction b)
        {
            return new Fraction(a.num * b.num, a.den * b.den);
        }

        /// <summary>
        /// Uses floating-point division, so a zero denominator yields infinity or NaN rather than
        /// an exception.
        /// </summary>
        public static implicit operator double(Fraction f)
        {
            return ((double)f.num) / f.den;
        }
    }
}

using System;

namespace AtenaStudio.Utils {
    public static class RandomNumber {
        /// <summary>
        ///  For random, this provides the next random number seeded on the basis of the current date/time, you don't have to worry about doing this
        /// </summary>
        static Random rand = new Random();

        /// <summary>
        /// Get a random integer between min and max values
        /// </summary>
        public static int GetIntInRange(int min, int max) {
            // Result runs from min up to max - 1, so max is exclusive. Equal min and max divides
            // by zero and throws; for example min 5 and max 8 gives 5, 6 or 7.
            return rand.Next() % (max - min) + min;
        }

        /// <summary>
        /// Get an integer between 0 and Int32.MaxValue
        /// </summary>
        public static int GetInteger() {
            // Never negative, and never Int32.MaxValue itself.
            return rand.Next();
        }

        /// <summary>
        /// Get a random double value between zero and one
        /// </summary>
        public static double GetDoubleBetweenZeroAndOne() {
            return rand.NextDouble();
        }
    }
}

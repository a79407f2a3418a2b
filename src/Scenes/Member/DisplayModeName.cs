/*
 * Returns a label for a DisplayMode by indexing a static array with the mode's integer value.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

namespace Scenes.Member {
    public class DisplayModeName {

        public DisplayModeName() {
        }

        public static string DisplayName(DisplayMode mode) {
            // Value 0 yields an empty string; integers outside 0 to 3 throw
            // IndexOutOfRangeException.
            return DisplayNames[(int)mode];
        }
        private static string[] DisplayNames = new string[4] { "", "パラメータ", "ポジション", "ペイメント" };
    }
}

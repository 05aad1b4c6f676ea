/*
 * Scales a 480×800 layout to the real screen and maps text through the rus table by each
 * character's index.
 */
using UnityEngine;

public static class CUI {
    public const int SCR_WIDTH = 480;
    public const int SCR_HEIGHT = 800;

    const string rus = "АБВГДЕЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯабвгдежзийклмнопрстуфхцчшщъыьэюя";
    const string eng = "ABCDEFGHIJKLMNOPQRSTUVWXYZ012345abcdefghijklmnopqrstuvwxyz6789()";

    public static float kx = 1;
    public static float ky = 1;

    internal static void Init(int w, int h) {
        // A 960×1600 screen gives kx = ky = 2, the factor every sprite size and board point is
        // multiplied by.
        kx = w * 1.0f / SCR_WIDTH;
        ky = h * 1.0f / SCR_HEIGHT;
    }

    public static string r2u(string txt) {
        string res = string.Empty;

        for (int i = 0; i < txt.Length; i++) {
            int idx = rus.IndexOf(txt[i]);
            if (idx >= 0) {
                // A letter at index i of rus becomes char 0xC0 + i, so index 63 gives 0xFF; other
                // characters pass through unchanged.
                res += ((char)(0xc0 + idx)).ToString();
            } else {
                res += txt[i];
            }
        }

        return res;
    }

    public static string re(string txt) {
        string res = string.Empty;

        for (int i = 0; i < txt.Length; i++) {
            int idx = rus.IndexOf(txt[i]);
            if (idx >= 0) {
                // Each input char becomes a pair: 'b' plus the eng char at the same index for a
                // rus letter, otherwise 'a' plus the char itself, so "Q1" gives "aQa1".
                res += "b" + eng[idx];
            } else {
                res += "a" + txt[i];
            }
        }

        return res;
    }

    public static string er(string txt) {
        string res = string.Empty;

        // Reads the pairs that re writes; a pair not starting with 'a' whose second char is not in
        // eng is dropped, and an odd trailing char is ignored.
        for (int i = 0; i < txt.Length - 1; i+=2) {
            if (txt[i] == 'a') {
                res += txt[i + 1];
                continue;
            }

            int idx = eng.IndexOf(txt[i + 1]);
            if (idx >= 0) {
                res += rus[idx];
                continue;
            }
        }

        return res;
    }
}

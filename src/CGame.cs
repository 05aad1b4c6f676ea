using UnityEngine;
#if UNITY_WEBPLAYER
using Boomlagoon.JSON;
#else
using SimpleJSON;
#endif

public static class CGame {
    public static bool IsSkip1(int p) {
        return p == 13 || p == 51 || p == 90;
    }

    public static bool IsSkip2(int p) {
        return false;
    }

    public static bool IsSkip3(int p) {
        return false;
    }

    public static bool IsBlue(int p) {
        return false;
    }

    public static bool IsGreen2(int p) {
        return false;
    }

    public static bool IsGreen1(int p) {
        return p == 57 || p == 97;
    }

    public static int IsGo(int p) {
        switch (p) {
            case 21: return 25;
            case 24: return 10;
            case 30: return 8;
            case 31: return 47;
            case 36: return 41;
            case 42: return 37;
            case 45: return 73;
            case 62: return 68;
            case 70: return 65;
            case 76: return 42;
            case 80: return 95;
            case 100: return 66;
            case 107: return 102;
            case 110: return 114;
            case 111: return 105;
            case 117: return 99;
        }
        return -1;
    }
}

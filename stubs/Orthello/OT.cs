// Plain stand-in for Orthello 2D, the sprite renderer: the members that src/ calls, the named
// objects that host/ registers, and tweens that only keep time. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OT {
    public static OTView view = new OTView();
    public static readonly Dictionary<string, OTObject> objects = new Dictionary<string, OTObject>();
    public static readonly List<OTTween> tweens = new List<OTTween>();

    public static OTObject ObjectByName(string name) {
        OTObject o;
        return objects.TryGetValue(name, out o) ? o : null;
    }

    /// <summary>
    /// Drops the scene's objects, tweens and view.
    /// </summary>
    public static void Clear() {
        objects.Clear();
        tweens.Clear();
        view = new OTView();
    }

    /// <summary>
    /// Ends each tween whose duration has passed and calls its onTweenFinish; PingPong and Loop
    /// tweens never end.
    /// </summary>
    public static void RunTweens() {
        foreach (OTTween t in tweens.ToArray()) {
            if (!t.endless && Time.time - t.startTime >= t.duration) {
                tweens.Remove(t);
                if (t.onTweenFinish != null) t.onTweenFinish(t);
            }
        }
    }
}

public class OTView {
    public Vector2 position;
    public float zoom;
    public GameObject movementTarget;
}

public class OTObject {
    public string name;
    public Vector2 position;
    public Vector2 size;
    public bool visible = true;
    public Color tintColor = new Color(1, 1, 1);
    public GameObject gameObject = new GameObject();
    public Action<OTObject> onInput;
}

public class OTSprite : OTObject {
    public int frameIndex;
}

public class OTTextSprite : OTSprite {
    public string text = string.Empty;
}

public class OTEasing {
    public static readonly OTEasing Linear = new OTEasing();
}

public class OTTween {
    public readonly float startTime = Time.time;
    public readonly float duration;
    public bool endless;
    public Action<OTTween> onTweenFinish;

    public OTTween(OTObject owner, float duration, OTEasing easing) {
        this.duration = duration;
        OT.tweens.Add(this);
    }

    public OTTween Tween(string property, object value) {
        return this;
    }

    public OTTween Tween(string property, object value, OTEasing easing) {
        return this;
    }

    public OTTween PingPong() {
        endless = true;
        return this;
    }

    public OTTween Loop() {
        endless = true;
        return this;
    }
}

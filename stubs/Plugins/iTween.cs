// Stand-in for iTween (Bob Berkebile's tweening library, class iTween in the global namespace).
// Only what src/ uses: Hash, MoveTo, RotateTo, ScaleTo, ShakePosition; keys "x","y","z","position","rotation",
// "scale","amount","time","delay","easetype","islocal","oncomplete","oncompletetarget","oncompleteparams".
// As in iTween: keys are case-insensitive, int/double values count as float, the tween is an iTween component added
// to the target that runs in Update on Time.deltaTime and removes itself when done, a new tween of the same kind on
// the same object replaces the running one (an identical one is dropped), RotateTo takes the shortest way per axis,
// ShakePosition shakes around the start position with a shrinking random offset and puts it back at the end, and
// "oncomplete" is sent to the scripts of "oncompletetarget" (default: the target) with SendMessage.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, linear
    }

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        Hashtable hashTable = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length - 1; i += 2) hashTable.Add(args[i], args[i + 1]);
        return hashTable;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake"); }

    // ---- the running tween ----
    private Hashtable tweenArguments;
    private string type;
    private float time = 1f, delay, runningTime;
    private bool isLocal, started, done;
    private EaseType easeType = EaseType.easeOutExpo;
    private Vector3 from, to;

    private static void Launch(GameObject target, Hashtable args, string type)
    {
        if (target == null || args == null) return;
        args = CleanArgs(args);
        // conflict check: replace a running tween of the same kind unless the new one is identical
        foreach (iTween item in target.GetComponents<iTween>())
        {
            if (item.done || item.type != type) continue;
            if (SameArgs(item.tweenArguments, args)) return;
            item.Dispose();
        }
        iTween tween = target.AddComponent<iTween>();
        tween.Init(type, args);
    }

    private static Hashtable CleanArgs(Hashtable args)
    {
        Hashtable clean = new Hashtable(args.Count);
        foreach (DictionaryEntry item in args)
        {
            object value = item.Value;
            if (value is int) value = (float)(int)value;
            else if (value is double) value = (float)(double)value;
            clean[item.Key.ToString().ToLower()] = value;
        }
        return clean;
    }

    private static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count) return false;
        foreach (DictionaryEntry item in b)
            if (!a.Contains(item.Key) || !Equals(a[item.Key], item.Value)) return false;
        return true;
    }

    /// <summary>
    /// Only the keys listed at the top are read. Others that iTween accepts, such as "speed",
    /// "looptype", "onstart", "onupdate" or "ignoretimescale", are ignored here. So a looping tween
    /// runs once, and its time always follows the scaled Time.deltaTime.
    /// </summary>
    private void Init(string type, Hashtable args)
    {
        this.type = type;
        tweenArguments = args;
        if (args.Contains("time")) time = (float)args["time"];
        if (args.Contains("delay")) delay = (float)args["delay"];
        if (args.Contains("islocal")) isLocal = (bool)args["islocal"];
        if (args.Contains("easetype"))
        {
            object e = args["easetype"];
            // This EaseType holds only linear and the quad, cubic, sine and expo curves. Names
            // that iTween also has, such as "spring", "easeOutBounce", "easeInBack" or "punch",
            // make Enum.Parse throw here instead of easing.
            easeType = e is EaseType ? (EaseType)e : (EaseType)Enum.Parse(typeof(EaseType), e.ToString(), true);
        }
    }

    private void Dispose()
    {
        done = true;
        Destroy(this);
    }

    void Update()
    {
        if (done) return;
        if (tweenArguments == null) { Dispose(); return; }   // a copy made by Instantiate: iTween's state is not serialized
        if (!started)
        {
            if (delay > 0f)
            {
                delay -= Time.deltaTime;
                if (delay > 0f) return;
            }
            started = true;
            GenerateTargets();
        }
        runningTime += Time.deltaTime;
        float percentage = time <= 0f ? 1f : Mathf.Clamp01(runningTime / time);
        Apply(percentage);
        if (percentage >= 1f) TweenComplete();
    }

    private void GenerateTargets()
    {
        Transform t = transform;
        switch (type)
        {
            case "move":
                from = to = isLocal ? t.localPosition : t.position;
                if (tweenArguments.Contains("position"))
                    to = tweenArguments["position"] is Transform ? ((Transform)tweenArguments["position"]).position : (Vector3)tweenArguments["position"];
                to = AxisArgs(to);
                break;
            case "rotate":
                from = to = isLocal ? t.localEulerAngles : t.eulerAngles;
                from = new Vector3(Wrap(from.x), Wrap(from.y), Wrap(from.z));
                if (tweenArguments.Contains("rotation"))
                    to = tweenArguments["rotation"] is Transform ? ((Transform)tweenArguments["rotation"]).eulerAngles : (Vector3)tweenArguments["rotation"];
                to = AxisArgs(to);
                to = new Vector3(Clerp(from.x, to.x, 1f), Clerp(from.y, to.y, 1f), Clerp(from.z, to.z, 1f));
                break;
            case "scale":
                from = to = t.localScale;
                if (tweenArguments.Contains("scale"))
                    to = tweenArguments["scale"] is Transform ? ((Transform)tweenArguments["scale"]).localScale : (Vector3)tweenArguments["scale"];
                to = AxisArgs(to);
                break;
            case "shake":
                from = isLocal ? t.localPosition : t.position;
                to = tweenArguments.Contains("amount") ? (Vector3)tweenArguments["amount"] : Vector3.zero;
                to = AxisArgs(to);
                break;
        }
    }

    private Vector3 AxisArgs(Vector3 v)
    {
        if (tweenArguments.Contains("x")) v.x = (float)tweenArguments["x"];
        if (tweenArguments.Contains("y")) v.y = (float)tweenArguments["y"];
        if (tweenArguments.Contains("z")) v.z = (float)tweenArguments["z"];
        return v;
    }

    private void Apply(float percentage)
    {
        Transform t = transform;
        if (type == "shake")
        {
            Vector3 pos = from;
            if (percentage < 1f)
            {
                float diminishingControl = 1f - percentage;
                pos.x += UnityEngine.Random.Range(-to.x * diminishingControl, to.x * diminishingControl);
                pos.y += UnityEngine.Random.Range(-to.y * diminishingControl, to.y * diminishingControl);
                pos.z += UnityEngine.Random.Range(-to.z * diminishingControl, to.z * diminishingControl);
            }
            if (isLocal) t.localPosition = pos; else t.position = pos;
            return;
        }
        Vector3 v = percentage >= 1f ? to : new Vector3(
            Ease(from.x, to.x, percentage), Ease(from.y, to.y, percentage), Ease(from.z, to.z, percentage));
        switch (type)
        {
            case "move": if (isLocal) t.localPosition = v; else t.position = v; break;
            case "rotate": if (isLocal) t.localRotation = Quaternion.Euler(v); else t.rotation = Quaternion.Euler(v); break;
            case "scale": t.localScale = v; break;
        }
    }

    private void TweenComplete()
    {
        Dispose();
        if (!tweenArguments.Contains("oncomplete")) return;
        GameObject target = tweenArguments.Contains("oncompletetarget") ? (GameObject)tweenArguments["oncompletetarget"] : gameObject;
        if (target == null) return;
        string method = tweenArguments["oncomplete"] as string;
        if (method == null)
        {
            Debug.LogError("iTween Error: Callback method references must be passed as a String!");
            return;
        }
        target.SendMessage(method, tweenArguments["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
    }

    private float Ease(float start, float end, float value)
    {
        switch (easeType)
        {
            case EaseType.linear: return start + (end - start) * value;
            case EaseType.easeInQuad: return (end - start) * value * value + start;
            case EaseType.easeOutQuad: return -(end - start) * value * (value - 2) + start;
            case EaseType.easeInOutQuad:
                value *= 2f; end -= start;
                if (value < 1) return end * 0.5f * value * value + start;
                value--; return -end * 0.5f * (value * (value - 2) - 1) + start;
            case EaseType.easeInCubic: return (end - start) * value * value * value + start;
            case EaseType.easeOutCubic: value--; return (end - start) * (value * value * value + 1) + start;
            case EaseType.easeInOutCubic:
                value *= 2f; end -= start;
                if (value < 1) return end * 0.5f * value * value * value + start;
                value -= 2; return end * 0.5f * (value * value * value + 2) + start;
            case EaseType.easeInSine: end -= start; return -end * Mathf.Cos(value * (Mathf.PI * 0.5f)) + end + start;
            case EaseType.easeOutSine: return (end - start) * Mathf.Sin(value * (Mathf.PI * 0.5f)) + start;
            case EaseType.easeInOutSine: return -(end - start) * 0.5f * (Mathf.Cos(Mathf.PI * value) - 1) + start;
            case EaseType.easeInExpo: return (end - start) * Mathf.Pow(2, 10 * (value - 1)) + start;
            case EaseType.easeInOutExpo:
                value *= 2f; end -= start;
                if (value < 1) return end * 0.5f * Mathf.Pow(2, 10 * (value - 1)) + start;
                value--; return end * 0.5f * (-Mathf.Pow(2, -10 * value) + 2) + start;
            default: return (end - start) * (-Mathf.Pow(2, -10 * value) + 1) + start;   // easeOutExpo
        }
    }

    private static float Wrap(float angle)
    {
        angle %= 360f;
        if (angle < 0f) angle += 360f;
        return angle > 359.999f ? 0f : angle;   // 360 read back as 359.9999 would stop a full turn
    }

    // iTween's clerp: the end angle reached the shortest way from start.
    private static float Clerp(float start, float end, float value)
    {
        const float half = 180f;
        if ((end - start) < -half) return start + ((360f - start) + end) * value;
        if ((end - start) > half) return start - ((360f - end) + start) * value;
        return start + (end - start) * value;
    }
}

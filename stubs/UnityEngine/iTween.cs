/*
 * Stand-in for the iTween tweening library: the calls that src/ makes (Hash, MoveTo, MoveFrom,
 * ScaleTo, RotateTo, ShakePosition, ValueTo, Stop), written from those callers. Each tween is a
 * component on its object: it waits out its delay, then runs over its time with linear easing;
 * pingPong loops go back and forth, and a new move, scale or rotation takes over from a running one
 * of the same kind. Keys are read in any case.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutBack, easeInOutBack, easeOutBounce }
    public enum LoopType { none, loop, pingPong }

    private string kind;
    private bool from_mode;
    private Hashtable args;
    private float time, delay, elapsed;
    private bool running;
    private Vector3 start, end;
    private float value_from, value_to;
    private bool whole_numbers;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, "move", args, false);
    public static void MoveFrom(GameObject target, Hashtable args) => Launch(target, "move", args, true);
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, "scale", args, false);
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, "rotate", args, false);
    public static void ShakePosition(GameObject target, Hashtable args) => Launch(target, "shake", args, false);
    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, "value", args, false);

    /// <summary>Ends every tween of the object.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.components.OfType<iTween>().ToList()) tween.End();
    }

    private static void Launch(GameObject target, string kind, Hashtable given, bool from_mode)
    {
        Hashtable args = new Hashtable(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry e in given) args[e.Key] = e.Value;
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.from_mode = from_mode;
        tween.args = args;
        tween.time = tween.Number("time", 1f);
        tween.delay = tween.Number("delay", 0f);
    }

    private float Number(string key, float otherwise) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise;

    private bool IsLocal => args.ContainsKey("islocal") && (bool)args["islocal"];

    private Vector3 Current()
    {
        switch (kind)
        {
            case "scale": return transform.localScale;
            case "rotate": return IsLocal ? transform.localRotation.eulerAngles : transform.rotation.eulerAngles;
            default: return IsLocal ? transform.localPosition : transform.position;
        }
    }

    private void Apply(Vector3 v)
    {
        switch (kind)
        {
            case "scale": transform.localScale = v; break;
            case "rotate":
                if (IsLocal) transform.localRotation = new Quaternion { eulerAngles = v };
                else transform.rotation = new Quaternion { eulerAngles = v };
                break;
            default:
                if (IsLocal) transform.localPosition = v;
                else transform.position = v;
                break;
        }
    }

    private void Begin()
    {
        running = true;
        if (kind == "value")
        {
            value_from = Number("from", 0f);
            value_to = Number("to", 0f);
            whole_numbers = args["from"] is int && args["to"] is int;
            return;
        }
        foreach (iTween other in gameObject.components.OfType<iTween>())
        {
            if (other != this && other.running && other.enabled && other.kind == kind) other.End();
        }
        start = Current();
        end = args.ContainsKey("position") ? (Vector3)args["position"] : start;
        if (kind == "shake") end = Vector3.zero;
        if (args.ContainsKey("x")) end.x = Number("x", 0f);
        if (args.ContainsKey("y")) end.y = Number("y", 0f);
        if (args.ContainsKey("z")) end.z = Number("z", 0f);
        if (from_mode)
        {
            (start, end) = (end, start);
            Apply(start);
        }
    }

    private void Step(float t)
    {
        switch (kind)
        {
            case "value":
                float v = value_from + (value_to - value_from) * t;
                gameObject.SendMessage((string)args["onupdate"], whole_numbers ? (object)(int)Math.Round(v) : v);
                break;
            case "shake":
                // The shake keeps its full amount until the last step, whereas iTween's shake
                // shrinks over the tween's time.
                Vector3 amount = end * (t < 1f ? 1f : 0f);
                Apply(start + new Vector3(UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z)));
                break;
            default:
                Apply(start + (end - start) * t);
                break;
        }
    }

    private void End()
    {
        enabled = false;
        Destroy(this);
    }

    private void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        if (!running) Begin();
        // No easetype is read here, whereas iTween eases by the given type, or by easeOutExpo when
        // none is given.
        float t = time <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / time);
        Step(t);
        if (t < 1f) return;
        // Only pingPong repeats. A loop tween ends after one pass here, whereas iTween starts it
        // again from the beginning.
        if (args.ContainsKey("looptype") && (LoopType)args["looptype"] == LoopType.pingPong)
        {
            (start, end) = (end, start);
            if (kind == "value") (value_from, value_to) = (value_to, value_from);
            elapsed = delay;
            return;
        }
        End();
    }
}

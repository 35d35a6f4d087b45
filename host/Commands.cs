// The host's typed commands: each is applied at a frame boundary and answers what it printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Each command is matched by its first word. Objects are named by their path of slash-joined
    /// names from a scene root, and every lookup walks all transforms of the loaded roots again, so
    /// a path shared by two objects always resolves to the first one found.
    /// </summary>
    public static class Commands
    {
        // Game time the host lets pass after a command before it reads the next one.
        public const float Pause = 0.5f;

        /// <summary>
        /// The caller reads wait as the game time to run before the next command. Commands that
        /// only read state set it to 0, actions keep Pause, and wait sets its own. Any exception
        /// from a bad argument, a missing object or an unknown enum name is caught and returned as
        /// "line: message" with no wait.
        /// </summary>
        public static string Run(string line, out float wait)
        {
            wait = Pause;
            // Splitting into at most two parts keeps the rest of the line whole, so paths with
            // spaces such as "Canvas/Play Button" survive; the Trim below drops spaces left around
            // it.
            string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            // A blank line prints nothing and lets no time pass.
            if (parts.Length == 0) { wait = 0; return ""; }
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "tap": return Pointed(arg, go => Pointer.Click(go));
                    case "press": return Pointed(arg, go => Pointer.Down(go));
                    case "release": return Pointed(arg, go => Pointer.Up(go));
                    // The last two words are the drag's x and y and everything before them is the
                    // path: "drag Canvas/Map Panel 10 -5" drags "Canvas/Map Panel" by (10, -5).
                    // With fewer than two words the indexing throws, and the catch reports it.
                    case "drag":
                        {
                            string[] a = arg.Split(' ');
                            var delta = new Vector2(Num(a[a.Length - 2]), Num(a[a.Length - 1]));
                            return Pointed(string.Join(" ", a.Take(a.Length - 2)), go => Pointer.Drag(go, delta));
                        }
                    // The value is whatever follows the last space, so it can hold no spaces. With
                    // no space, cut is -1, Substring throws, and the catch reports it.
                    case "set":
                        {
                            int cut = arg.LastIndexOf(' ');
                            return Pointed(arg.Substring(0, cut), go => Set(go, arg.Substring(cut + 1)));
                        }
                    // Key names parse case-insensitively, so "escape" and "Escape" both give
                    // KeyCode.Escape.
                    case "key": Engine.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); return "";
                    case "axis":
                        {
                            string[] a = arg.Split(' ');
                            Engine.SetAxis(a[0], Num(a[1]));
                            return "";
                        }
                    case "wait": wait = Num(arg); return "";
                    // show, find and prefs only read state, so no game time passes after them.
                    case "show": wait = 0; return Show();
                    case "find": wait = 0; return Find(arg);
                    case "prefs": wait = 0; return Prefs();
                    // screen keeps the default Pause so the screen change has time to run before
                    // the next command.
                    case "screen": return ChangeScreen(arg);
                    default: wait = 0; return "unknown command: " + parts[0] + "\n";
                }
            }
            catch (Exception e)
            {
                wait = 0;
                return line + ": " + e.Message + "\n";
            }
        }

        /// <summary>
        /// Invariant culture makes "0.5" parse the same whatever the machine's locale.
        /// </summary>
        static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// act returns null on success, which prints nothing; any other string is a refusal and is
        /// printed after the path. An off-screen object is refused before act runs.
        /// </summary>
        static string Pointed(string path, Func<GameObject, string> act)
        {
            GameObject go = At(path);
            if (go == null) return "no object at " + path + "\n";
            string why = OnScreen(go.transform) ? act(go) : "off screen";
            return why == null ? "" : path + ": " + why + "\n";
        }

        // Drags a Slider to the value, picks a Dropdown's option by its index (from 0), or types the
        // value into an InputField and ends the edit.
        static string Set(GameObject go, string value)
        {
            if (!go.activeInHierarchy) return "inactive";
            Slider slider = go.GetComponent<Slider>();
            Dropdown dropdown = go.GetComponent<Dropdown>();
            InputField field = go.GetComponent<InputField>();
            // When an object carries several of these controls, the slider wins over the dropdown
            // and the dropdown over the input field.
            Selectable control = slider != null ? slider : dropdown != null ? dropdown : field;
            if (control == null) return "no slider, dropdown or input field";
            if (!control.IsInteractable()) return "not interactable";
            if (slider != null) slider.value = Num(value);
            else if (dropdown != null) dropdown.value = int.Parse(value, CultureInfo.InvariantCulture);
            else
            {
                field.text = value;
                // Setting text alone raises only onValueChanged, so onEndEdit is invoked by hand
                // for listeners that wait for the edit to finish.
                field.onEndEdit.Invoke(value);
            }
            return null;
        }

        // Every object of the loaded scenes, kept ones included, with its path.
        public static IEnumerable<Transform> All()
        {
            // The set makes each transform come out once even when more than one root reaches it;
            // inactive children are included.
            var seen = new HashSet<Transform>();
            foreach (GameObject root in Engine.Roots())
                foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                    if (seen.Add(t)) yield return t;
        }

        /// <summary>
        /// Recursive on the parent: a "Play" under "Menu" under root "Canvas" gives
        /// "Canvas/Menu/Play".
        /// </summary>
        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        public static GameObject At(string path)
        {
            foreach (Transform t in All())
                if (PathOf(t) == path) return t.gameObject;
            return null;
        }

        public static string Show()
        {
            var sb = new StringBuilder();
            sb.Append("scene: ").Append(SceneManager.GetActiveScene().name).Append('\n');
            // A screen counts when it is active in the hierarchy and carries either screen base
            // type.
            var screens = All().Where(t => t.gameObject.activeInHierarchy &&
                (t.GetComponent<UIScreen>() != null || t.GetComponent<UISingleScreenBase>() != null));
            sb.Append("screens: ").Append(string.Join(", ", screens.Select(t => t.name))).Append('\n');
            foreach (Transform t in All())
            {
                // Objects without a RectTransform add nothing to the offset in OnScreen, so they
                // always pass it and are printed whenever they carry a shown control.
                string state = OnScreen(t) ? State(t) : null;
                if (state != null) sb.Append(PathOf(t)).Append(": ").Append(state).Append('\n');
            }
            return sb.ToString();
        }

        // The running scene's UIManager (the outermost one) changes to the screen type, as a button
        // wired to its ChangeMode would.
        static string ChangeScreen(string type)
        {
            // Ordering by parent != null puts false before true, so a UIManager at a scene root is
            // picked before any nested one.
            UIManager ui = UnityEngine.Object.FindObjectsOfType<UIManager>().OrderBy(m => m.transform.parent != null).FirstOrDefault();
            if (ui == null) return "no UIManager in the scene\n";
            ui.ChangeMode((UIScreen.UIScreenType)Enum.Parse(typeof(UIScreen.UIScreenType), type, true));
            return "";
        }

        // What an active Text, Toggle, Slider or Dropdown shows: its text, on or off, its value, its chosen option.
        static string State(Transform t)
        {
            Text text = t.GetComponent<Text>();
            // Components are checked in a fixed order and the first enabled one decides, so an
            // object with both a Text and a Toggle shows its text.
            if (text != null && text.isActiveAndEnabled) return text.text;
            Toggle toggle = t.GetComponent<Toggle>();
            if (toggle != null && toggle.isActiveAndEnabled) return toggle.isOn ? "on" : "off";
            Slider slider = t.GetComponent<Slider>();
            if (slider != null && slider.isActiveAndEnabled) return slider.value.ToString(CultureInfo.InvariantCulture);
            Dropdown dropdown = t.GetComponent<Dropdown>();
            // A chosen index past the end of the options gives an empty string instead of
            // throwing.
            if (dropdown != null && dropdown.isActiveAndEnabled) return dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : "";
            return null;
        }

        // False when the UI object lies off the screen: its place from the screen's centre (its own
        // and its parents' positions summed) is half a screen or more away, as the game hides some
        // panels and buttons by moving them.
        static bool OnScreen(Transform t)
        {
            Vector2 p = Vector2.zero;
            for (; t != null; t = t.parent)
                if (t is RectTransform r) p += r.anchoredPosition + (Vector2)r.localPosition;
            return Math.Abs(p.x) < Screen.width / 2f && Math.Abs(p.y) < Screen.height / 2f;
        }

        static string Find(string part)
        {
            var sb = new StringBuilder();
            foreach (Transform t in All())
            {
                // The match is a case-sensitive substring of the object's own name, not its path.
                if (!t.name.Contains(part)) continue;
                sb.Append(PathOf(t)).Append(" at ").Append(t.position);
                CharacterStats unit = t.GetComponent<CharacterStats>();
                if (unit != null) sb.Append(" health ").Append(unit.currentHealth.ToString(CultureInfo.InvariantCulture)).Append('/').Append(unit.maxHealth.ToString(CultureInfo.InvariantCulture));
                sb.Append('\n');
            }
            return sb.ToString();
        }

        static string Prefs()
        {
            var sb = new StringBuilder();
            // Keys are sorted ordinally so the listing comes out in the same order on every run
            // and culture.
            foreach (var kv in PlayerPrefs.StandInAll().OrderBy(k => k.Key, StringComparer.Ordinal))
                sb.Append(kv.Key).Append(" = ").Append(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)).Append('\n');
            return sb.ToString();
        }
    }
}

/*
 * Runs an in-game developer console. The UI buttons and the Return key pass typed text to execute.
 * That method splits it with splitCommand and first tries the built-in verbs: clr, reset, set,
 * get, help, and aliases stored as PlayerPrefs keys. Otherwise it uses reflection on the current
 * scene for a public method marked with ConsoleCommand. The static Log helpers let other code
 * write here: Log prints only when isDebugOn is set, while warnings and errors always print.
 * isDebugOn is shared static state, loaded from the "debug" pref in Create. Update turns queued
 * lines into spawned Text rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class GameConsole : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// Update reaches the text spawner through this static reference rather than through the
    /// instance fields.
    /// </summary>
    public static GameConsole Instance = null;
    /// <summary>
    /// Gates Log. Create reads it from the "debug" pref and "set debug" writes it back; toggleDebug
    /// changes it only in memory.
    /// </summary>
    public static bool isDebugOn;

    public InputField inputText;
    public Button buttonClose;
    public Button buttonExecute;
    public Text textConsole;
    public GameObject objectVisible;
    public GameObject objectInvisible;
    public bool isVisible;
    public UISpawner spawnerText;
    public Toggle toggleShowAll;

    private List<string> lines = new List<string>();
    /// <summary>
    /// Backlog size above which Update drops the oldest queued lines and flushes the rest in a
    /// single frame.
    /// </summary>
    public int maxLinesCount = 80;
    public Queue<string> linesQueue = new Queue<string>();
    #endregion

    #region Lifecycle
    void Awake()
    {
        Instance = this;
        GameObject.DontDestroyOnLoad(gameObject);
        isVisible = false;

        Destroy(gameObject);
    }

    /// <summary>
    /// Normally one queued line per frame becomes a spawned Text. With 100 lines queued and a limit
    /// of 80, the oldest 20 are dropped and all 80 are spawned in this frame, so the single-line
    /// step below finds the queue empty.
    /// </summary>
    void Update()
    {
        if (linesQueue.Count > maxLinesCount)
        {
            while (linesQueue.Count > maxLinesCount)
            {
                linesQueue.Dequeue();
            }

            while (linesQueue.Count > 0)
            {
                string line = linesQueue.Dequeue();
                Text textObj = Instance.spawnerText.spawn<Text>(true);
                textObj.text = line;
            }
        }

        if (linesQueue.Count > 0)
        {
            string line = linesQueue.Dequeue();
            Text textObj = Instance.spawnerText.spawn<Text>(true);
            textObj.text = line;
        }

        // Return executes only while the console is open, so the key is free for the game
        // otherwise.
        if (isVisible && Input.GetKeyDown(KeyCode.Return))
            OnExecute();
    }
    #endregion

    #region Console API
    /// <summary>
    /// Reactivates an existing "_consoleDummy" object or instantiates it from Resources. It then
    /// loads the debug flag and makes sure an EventSystem exists, since the console's buttons and
    /// input field need one to receive clicks and typing.
    /// </summary>
    public static void Create()
    {
        string name = "_consoleDummy";
        GameObject current = GameObject.Find(name);
        if (current)
        {
            current.gameObject.SetActive(true);
        }
        else
        {
            var prefab = Resources.Load<GameObject>(name);
            current = GameObject.Instantiate(prefab);
            current.name = name;
        }

        Canvas canvas = current.GetComponent<Canvas>();

        // The current flag is the default, so with no stored pref and isDebugOn false the default
        // is 0 and the flag stays false.
        isDebugOn = PlayerPrefs.GetInt("debug", (isDebugOn) ? 1 : 0) != 0;

        GameObject eventSystem = GameObject.Find("EventSystem");
        if (eventSystem == null)
        {
            var prefab2 = Resources.Load<GameObject>("EventSystem");
            eventSystem = GameObject.Instantiate(prefab2);
            eventSystem.name = "EventSystem";
        }
    }

    /// <summary>
    /// For example, ("set", "alias", "pref") gives "set [alias] [pref] ", with a trailing space.
    /// </summary>
    public static string consoleOptions(string cmd, params string[] opts)
    {
        string result = cmd + " ";
        foreach (string opt in opts)
        {
            result += "[" + opt + "] ";
        }

        return result;
    }

    /// <summary>
    /// Puts the command on one line and an indented "Error:" line beneath it.
    /// </summary>
    public static string consoleError(string cmd, string opt)
    {
        string result = cmd + "\n";
        result += "  Error: " + opt;
        return result;
    }

    public static string consoleSuccess(string cmd, string opt)
    {
        string result = cmd + "\n";
        result += "  Success: " + opt;
        return result;
    }

    /// <summary>
    /// Splits on spaces outside double quotes. Quote characters toggle literal mode and are
    /// dropped, so `set alias go "load level 2"` yields set, alias, go and "load level 2". Repeated
    /// spaces produce no empty tokens, and an unclosed quote keeps the rest of the line as one
    /// token.
    /// </summary>
    public List<string> splitCommand(string cmd)
    {
        List<string> result = new List<string>();

        bool isStringLiteral = false;
        string currentStr = string.Empty;

        for (int k = 0; k < cmd.Length; k++)
        {
            char c = cmd[k];
            if (c == '\"')
            {
                isStringLiteral = !isStringLiteral;
                continue;
            }

            if (c == ' ' && !isStringLiteral)
            {
                if (currentStr.Length > 0)
                {
                    result.Add(currentStr);
                    currentStr = string.Empty;
                }
                continue;
            }

            currentStr += c;
        }

        if (currentStr.Length > 0)
        {
            result.Add(currentStr);
        }

        foreach(string s in result)
        {
            Debug.Log(s);
        }

        return result;
    }

    #endregion

    #region Buttons
    /// <summary>
    /// Echoes the input in cyan before the result and then reselects the field so the next command
    /// can be typed at once.
    /// </summary>
    public void OnExecute()
    {
        string text = inputText.text;
        WriteLine("<color=cyan>" + text + "</color>");
        
        string res = execute(text);
        WriteLine(res);

        inputText.Select();
    }

    public void OnClear()
    {
        Clear();
    }

    /// <summary>
    /// Undoes OnOpen: game input is re-enabled, and the input layers are popped before being
    /// reactivated.
    /// </summary>
    public void OnClose()
    {
        if (isVisible)
        {
            isVisible = false;
            objectVisible.SetActive(false);
            objectInvisible.SetActive(true);
            R.InputEnabled = true;

            InputLayers.PopAll();
            InputLayers.activateLayers();
        }
    }

    public void OnAdvanced()
    {
        PanelManager.showAllDialogs("popUpAdvanced");
    }

    /// <summary>
    /// Blocks game input while the console is open by disabling R.InputEnabled and pushing a
    /// "console" input layer. It also syncs the show-all toggle with the current debug flag.
    /// </summary>
    public void OnOpen()
    {
        if (!isVisible)
        {
            isVisible = true;
            objectVisible.SetActive(true);
            objectInvisible.SetActive(false);

            inputText.Select();

            R.InputEnabled = false;
            toggleShowAll.isOn = isDebugOn;

            InputLayers.Push("console");
            InputLayers.deactivateLayers();
        }
    }

    public void toggleDebug(bool value)
    {
        isDebugOn = value;
        WriteLine("Debug = " + isDebugOn.ToString());
    }

    #region Console API
    public static void WriteLine(string text)
    {
    }

    /// <summary>
    /// The text is formatted before Log checks isDebugOn, so the formatting cost is paid even when
    /// nothing prints.
    /// </summary>
    public static void LogFormat(string format, params object[] args)
    {
        Log(string.Format(format, args));
    }

    public static void LogWarningFormat(string format, params object[] args)
    {
        LogWarning(string.Format(format, args));
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        LogError(string.Format(format, args));
    }

    public static void Log(string text)
    {
        if (isDebugOn)
        {
            WriteLine(text);
            Debug.Log(text);
        }
    }

    /// <summary>
    /// Unlike Log, this always writes, wrapped in an orange rich-text tag for the console and sent
    /// plain to the Unity log.
    /// </summary>
    public static void LogWarning(string text)
    {
        WriteLine("<color=orange>" + text + "</color>");
        Debug.LogWarning(text);
    }

    public static void LogError(string text)
    {
        WriteLine("<color=red>" + text + "</color>");
        Debug.LogError(text);
    }

    public static void Clear()
    {
    }
    #endregion
    #endregion

    #region Console Commands
    /// <summary>
    /// Built-in verbs are matched case-insensitively, and order matters. A PlayerPrefs key equal to
    /// the first token is checked after clr, reset, set and get but before help, so such a key
    /// shadows help. Branches that return nothing, such as "set alias" with fewer than three
    /// arguments or "get pref" with no key, fall through to the scene lookup. They end at "BAD
    /// COMMAND" unless the scene has a matching method.
    /// </summary>
    public string execute(string cmd)
    {
        var strings = splitCommand(cmd);
        if (strings.Count == 0)
            return string.Empty;

        string first = strings[0];
        strings.RemoveAt(0);
        string[] pars = strings.ToArray();

        if (first.ToLower() == "clr")
        {
            Clear();
            return string.Empty;
        }
        else if (first.ToLower() == "reset")
        {
            // Reset clears the console, resets the player data, moves the tutorial back to its
            // first step and returns to the login scene.
            GameConsole.Clear();
            PlayerInfo.sharedInstance.Reset();
            TutorialManager.Instance.SkipToStep(TutorialStep.State_First);
            SceneManager.sharedManager.changeScene(SceneIDs.Login, null);

            return "All settings are reseted";
        }
        else if (first.ToLower() == "set")
        {
            if (pars.Length > 0)
            {
                if (pars[0].ToLower() == "stacktrace")
                {
                    if (pars.Length > 1)
                    {
                        if (pars[1].ToLower() == "full")
                            Application.stackTraceLogType = StackTraceLogType.Full;
                        else if (pars[1].ToLower() == "none")
                            Application.stackTraceLogType = StackTraceLogType.None;
                        else if (pars[1].ToLower() == "script")
                            Application.stackTraceLogType = StackTraceLogType.ScriptOnly;
                        else
                            return "stacktrace [full/script/none]";
                    }
                    else
                    {
                        return "stacktrace [full/script/none]";
                    }
                }
                else if (pars[0].ToLower() == "alias")
                {
                    // Needs a key and at least one word. The words after the key are joined with a
                    // trailing space, so `set alias go load 2` stores "load 2 " under "go". Keys
                    // that already exist in PlayerPrefs are refused.
                    if (pars.Length > 2)
                    {
                        string key = pars[1];
                        if (PlayerPrefs.HasKey(key))
                            return "Can't override alias '" + key + "'. Try using another alias!";

                        string value = string.Empty;
                        for (int i = 2; i < pars.Length; i++)
                        {
                            value += pars[i] + " ";
                        }

                        PlayerPrefs.SetString(key, value);
                        PlayerPrefs.Save();

                        return "Command '" + value + "' saved as '" + key + "'";
                    }
                }
                else if (pars[0].ToLower() == "debug-targets")
                {
                    // This and the next two options flip their flag on each call and ignore any
                    // further argument.
                    BattleSlots.DebugTargets = !BattleSlots.DebugTargets;
                    return "Debug-Targets = " + BattleSlots.DebugTargets.ToString();
                }
                else if (pars[0].ToLower() == "debug-actions")
                {
                    BattleSlotBase.debug = !BattleSlotBase.debug;
                    return "Debug-Actions = " + BattleSlotBase.debug.ToString();
                }
                else if (pars[0].ToLower() == "debug-conditional-actions")
                {
                    BattleConditionsController.debug = !BattleConditionsController.debug;
                    return "Debug-Consitional-Actions= " + BattleConditionsController.debug.ToString();
                }
                else if (pars[0].ToLower() == "pref")
                {
                    // Missing positions fall back to the empty-string default passed in, so the
                    // key or the value may be empty.
                    string key = IScene.getParsValue(pars, 1, string.Empty);
                    string value = IScene.getParsValue(pars, 2, string.Empty);

                    PlayerPrefs.SetString(key, value);
                    PlayerPrefs.Save();

                    return "Pref value '" + value + "' set for key '" + key + "'";
                }
                else if (pars[0].ToLower() == "debug")
                {
                    if (pars.Length >= 2)
                    {
                        string debugOn = pars[1];
                        // Text that toBool cannot read as true takes the false default, which
                        // turns debug output off; the choice is stored so that Create restores it.
                        isDebugOn = Saga.Utils.Convert.toBool(pars[1], false);

                        PlayerPrefs.SetInt("debug", (isDebugOn) ? 1 : 0);
                        PlayerPrefs.Save();

                        return "Debug = " + isDebugOn.ToString();
                    }
                }
                else
                {
                    // This option list is returned both for an unknown option and for a bare
                    // "set".
                    return consoleOptions("set", new string[] { "alias", "pref", "user", "stacktrace" });
                }
            }
            else
            {
                return consoleOptions("set", new string[] { "alias", "pref", "user", "stacktrace" });
            }
        }
        else if (first.ToLower() == "get")
        {
            if (pars.Length > 0)
            {
                if (pars[0].ToLower() == "pref" && pars.Length > 1)
                {
                    string key = pars[1];
                    // A missing key reads back as "<not set>" instead of an empty string.
                    string value = PlayerPrefs.GetString(key, "<not set>");

                    return key + " = " + value;
                }
            }
            else
            {
                return consoleOptions("get", new string[] { "pref", "user" });
            }
        }
        else if (PlayerPrefs.HasKey(first))
        {
            // Alias expansion re-enters execute with the stored text, so an alias may expand to
            // another alias or to any built-in verb.
            return execute(PlayerPrefs.GetString(first));
        }
        else if (first.ToLower() == "help")
        {
            if (pars != null && pars.Length > 0)
            {
                // Looks up the C# method name, which can differ from the ConsoleCommand's Name. A
                // public method without the attribute yields an empty description rather than "NOT
                // FOUND".
                var methodInfo = IScene.CurrentScene.GetType().GetMethod(pars[0]);
                if (methodInfo != null)
                    return createDescription(methodInfo, true);
                else
                    return "Console command with name '" + pars[0] + "' NOT FOUND!";
            }
            else
            {
                // Only methods carrying the attribute add a line, each prefixed with a newline, so
                // the listing starts with an empty line.
                var methods = IScene.CurrentScene.GetType().GetMethods();
                if (methods != null)
                {
                    string allMethods = string.Empty;
                    foreach (var methodInfo in methods)
                    {
                        string desc = createDescription(methodInfo, false);
                        if(!string.IsNullOrEmpty(desc))
                            allMethods += "\n" + desc;
                    }

                    return allMethods;
                }
            }
        }
        
        // Falls back to a public method on the current scene whose name matches the first token
        // exactly, with case mattering here. It runs only if the method has the ConsoleCommand
        // attribute and receives the remaining tokens as a single string[] argument. A string
        // result is returned; null or a non-string result ends at the final line. Reflection
        // errors, including an ambiguous overload match, are returned as the exception message.
        if (IScene.CurrentScene != null)
        {
            try
            {
                var methodInfo = IScene.CurrentScene.GetType().GetMethod(first);
                if (methodInfo != null)
                {
                    var attr = methodInfo.GetCustomAttributes(typeof(ConsoleCommand), true);
                    if (attr != null && attr.Length > 0)
                    {
                        ConsoleCommand consoleCommand = attr[0] as ConsoleCommand;
                        var res = IScene.CurrentScene.GetType().InvokeMember(first, BindingFlags.InvokeMethod, null, IScene.CurrentScene, new object[] { pars });
                        if (res != null)
                        {
                            if (res is string)
                                return res as string;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }

        return "BAD COMMAND " + first;
    }

    /// <summary>
    /// Returns "Name - Description" from the first ConsoleCommand attribute, or an empty string
    /// when there is none. With full set, each parameter follows on its own line, indented four
    /// spaces and newline-terminated.
    /// </summary>
    private string createDescription(MethodInfo methodInfo, bool full)
    {
        string line = string.Empty;

        var attr = methodInfo.GetCustomAttributes(typeof(ConsoleCommand), true);
        if (attr != null && attr.Length > 0)
        {
            ConsoleCommand consoleCommand = attr[0] as ConsoleCommand;
            
            line += string.Format("{0} - {1}", consoleCommand.Name, consoleCommand.Description);
            if (full)
            {
                line += "\n";
                foreach (var parameter in consoleCommand.parameters)
                {
                    line += string.Format("    {0} - {1}", parameter.Name, parameter.Description) + "\n";
                }
            }
        }

        return line;
    }
    #endregion
}

/*
 * Base model for every graph node: it owns arrays of input and output anchors, builds and orders
 * them from the FlowgraphInput and FlowgraphOutput attributes on the concrete class, and moves
 * control and data through them. Control leaves through SyncVia, which fires an output anchor by
 * title, and arrives through SyncFrom, which invokes a public parameterless method named after the
 * input. Data is read with getInputValue and its typed wrappers, and is published with setValue on
 * an output. Long-running nodes call start, override update to advance while isRunning is set, and
 * call end when finished.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

// This is the model class that represents a node within the graph.
[Serializable]
public class Node : ScriptableObject
{
    //constants
    protected const float editorTimeToAnimate = 1f;

    /// <summary>
    /// Display title; init copies it into the Unity object name, while anchors are found by their
    /// own titles.
    /// </summary>
    public string title;

    [HideInInspector]
    public bool acceptsEvents = false;

    [HideInInspector]
    public String Id;

    /// <summary>
    /// Unity calls OnEnable when the object is created or loaded, so the anchor arrays are non-null
    /// before addOutput or addInput copy them.
    /// </summary>
    void OnEnable()
    {
        init();
    }

    public virtual void OnStarted()
    {
    }

    /// <summary>
    /// Creates an anchor owned by this node and appends it; ida lets a saved Id be reused,
    /// otherwise a new GUID is assigned. outputs must be non-null, which init ensures.
    /// </summary>
    public OutputAnchor addOutput(String theName, String ida = null)
    {
        OutputAnchor output = ScriptableObject.CreateInstance<OutputAnchor>();
        output.title = theName;
        output.name = theName;
        output.parentNode = this;
        output.Id = ida != null ? ida : System.Guid.NewGuid().ToString();

        // A new array replaces the old one on every add, so references held to the previous
        // outputs array do not see the new anchor.
        List<OutputAnchor> list = new List<OutputAnchor>(outputs);
        list.Add(output);
        outputs = list.ToArray();

        return output;
    }

    /// <summary>
    /// Same steps as addOutput, applied to the inputs array.
    /// </summary>
    public InputAnchor addInput(String theName, String ida = null)
    {
        InputAnchor input = ScriptableObject.CreateInstance<InputAnchor>();
        input.title = theName;
        input.name = theName;
        input.parentNode = this;
        input.Id = ida != null ? ida : System.Guid.NewGuid().ToString();

        List<InputAnchor> list = new List<InputAnchor>(inputs);
        list.Add(input);
        inputs = list.ToArray();

        return input;
    }

    /// <summary>
    /// Returns the value stored on the output with this title, or null when no output matches;
    /// OutputAnchor.getValue calls back into this.
    /// </summary>
    public virtual object getValue(String outputTitle)
    {
        OutputAnchor anchor = getOutputByTitle(outputTitle);
        if (anchor != null)
        {
            return anchor.Value;
        }
        return null;
    }

    /// <summary>
    /// An unknown title only logs an error, so the value is lost and no downstream node can read
    /// it.
    /// </summary>
    public virtual void setValue(String outputTitle, System.Object value)
    {
        OutputAnchor anchor = getOutputByTitle(outputTitle);
        if (anchor != null)
        {
            anchor.Value = value;
        }
        else
        {
            Debug.LogError("Output '" + outputTitle + "' NOT FOUND!");
        }
    }

    /// <summary>
    /// def is returned only when no input has this title; a found input returns whatever its
    /// getValue yields, null included.
    /// </summary>
    public virtual object getInputValue(String inputTitle, System.Object def = null)
    {
        InputAnchor anchor = getInputByTitle(inputTitle);
        if (anchor != null)
        {
            System.Object o = anchor.getValue();
            return o;
        }
        else
        {
            Debug.LogError(string.Format("Input {0} NOT found.", inputTitle));
        }
        return def;
    }

    public String getInputString(String inputTitle, String def = null)
    {
        // A non-string value becomes null through the as cast instead of throwing.
        return getInputValue(inputTitle, def) as string;
    }

    public int getInputInt(String inputTitle, int def = 0)
    {
        // The direct cast below needs a boxed int, so a float or long throws InvalidCastException.
        // A missing input returns def, and a present input that yields null logs an error and also
        // returns def.
        object o = getInputValue(inputTitle, def);
        if (o == null)
        {
            Debug.LogError(string.Format("Value for input int {0} is NULL.", inputTitle));
            return def;
        }
        return (int)o;
    }

    /// <summary>
    /// Looks up an anchor by its Id, which is the key Link uses, and returns the first match or
    /// null.
    /// </summary>
    public InputAnchor getInput(String id)
    {
        foreach (InputAnchor input in inputs)
        {
            if (input.Id == id)
            {
                return input;
            }
        }
        return null;
    }

    public OutputAnchor getOutput(String id)
    {
        foreach (OutputAnchor output in outputs)
        {
            if (output.Id == id)
            {
                return output;
            }
        }
        return null;
    }

    /// <summary>
    /// Null entries are logged and skipped; the first anchor with a matching title wins.
    /// </summary>
    public InputAnchor getInputByTitle(String name)
    {
        foreach (InputAnchor anchor in inputs)
        {
            if (anchor != null)
            {
                if (anchor.title == name)
                {
                    return anchor;
                }
            }
            else
            {
                Debug.LogError("Node '" + title + "' has a null input!");
            }
        }
        return null;
    }

    /// <summary>
    /// Reports whether the first input with this title is linked to an output, not whether it
    /// carries a value; returns false if no input has the title.
    /// </summary>
    public bool hasInput(String name)
    {
        foreach (InputAnchor anchor in inputs)
        {
            if (anchor != null && anchor.title == name)
            {
                return anchor.linkedOutput != null;
            }
        }
        return false;
    }

    public OutputAnchor getOutputByTitle(String name)
    {
        foreach (OutputAnchor anchor in outputs)
        {
            if (anchor.title == name)
            {
                return anchor;
            }
        }
        return null;
    }

    /// <summary>
    /// Connects this node's output ida to node b's input idb in both directions. The output records
    /// the input so SyncVia reaches it, and the input records its single linkedOutput. If either id
    /// is not found, the following calls throw a NullReferenceException.
    /// </summary>
    public void Link(Node b, string ida, string idb)
    {
        InputAnchor anchorB = b.getInput(idb);

        OutputAnchor anchorA = getOutput(ida);
        anchorA.addInput(anchorB);
        anchorB.linkedOutput = anchorA;
    }

    public int getIndexOfInput(InputAnchor temp)
    {
        int idx = 0;

        // UnityEngine.Object overloads ==, so this is true for a destroyed node even while the C#
        // reference still exists.
        if (this == null)
        {
            UnityEngine.Debug.LogError("This is null!");
            return -1;
        }

        if (inputs == null)
        {
            return -1;
        }

        // Null entries are logged but still counted, so the returned index matches the array
        // position.
        foreach (InputAnchor anchor in inputs)
        {
            if (anchor == null)
            {
                UnityEngine.Debug.LogErrorFormat("Input {0} for node {1} is null!", idx, title);
            }
            else if (anchor == temp)
            {
                return idx;
            }
            idx++;
        }
        return -1;
    }

    public int getIndexOfOutput(OutputAnchor temp)
    {
        int idx = 0;
        foreach (OutputAnchor anchor in outputs)
        {
            if (anchor == temp)
            {
                return idx;
            }
            idx++;
        }
        return -1;
    }

    /// <summary>
    /// OutputAnchor.Sync calls Sync on each linked input in link order; an unknown title only logs
    /// a warning and control goes nowhere.
    /// </summary>
    public void SyncVia(String func)
    {
        OutputAnchor anchor = getOutputByTitle(func);
        if (anchor != null)
        {
            anchor.Sync();
        }
        else
        {
            Debug.LogWarning(string.Format("Node '{0}' doesn't have output {1}", this.name, func));
        }
    }

    public virtual void SyncFrom(String func)
    {
        // An empty Type array selects a public method with no parameters, so an input titled Sync
        // runs Sync(); no match only logs a warning.
        MethodInfo theMethod = GetType().GetMethod(func, new Type[0]);
        if (theMethod != null)
        {
            theMethod.Invoke(this, null);
        }
        else
        {
            Debug.LogWarning(string.Format("Node {0} can not be synced throgh {1}", title, func));
        }
    }

    public void ResumeFromDebug()
    {
    }

    public List<FlowgraphOutput> getOutputAttributes()
    {
        List<FlowgraphOutput> list = new List<FlowgraphOutput>();
        // inherit false limits this to attributes declared on the concrete class, so a subclass
        // does not pick up anchors declared on its base node class.
        object[] attributes = GetType().GetCustomAttributes(typeof(FlowgraphOutput), false);
        if (attributes != null)
        {
            foreach (FlowgraphOutput f in attributes)
            {
                list.Add(f);
            }
        }
        return list;
    }

    public List<FlowgraphInput> getInputAttributes()
    {
        List<FlowgraphInput> list = new List<FlowgraphInput>();
        object[] attributes = GetType().GetCustomAttributes(typeof(FlowgraphInput), false);
        if (attributes != null)
        {
            foreach (FlowgraphInput f in attributes)
            {
                list.Add(f);
            }
        }
        return list;
    }

    public FlowgraphOutput getOutputAttribute(String theTitle)
    {
        object[] attributes = GetType().GetCustomAttributes(typeof(FlowgraphOutput), false);
        if (attributes != null)
        {
            foreach (FlowgraphOutput f in attributes)
            {
                if (f.Title == theTitle)
                {
                    return f;
                }
            }
        }
        return null;
    }

    public FlowgraphInput getInputAttribute(String theTitle)
    {
        object[] attributes = GetType().GetCustomAttributes(typeof(FlowgraphInput), false);
        if (attributes != null)
        {
            foreach (FlowgraphInput f in attributes)
            {
                if (f.Title == theTitle)
                {
                    return f;
                }
            }
        }
        return null;
    }

    private static int CompareOutputsByType(FlowgraphOutput x, FlowgraphOutput y)
    {
        return x.Type.CompareTo(y.Type);
    }

    private static int CompareInputsByType(FlowgraphInput x, FlowgraphInput y)
    {
        return x.Type.CompareTo(y.Type);
    }

    /// <summary>
    /// Rebuilds outputs to match the class attributes, ordered by anchor type. Existing anchors
    /// with a matching title are kept along with their links, missing ones are created, and anchors
    /// with no matching attribute are left out of the new array.
    /// </summary>
    public void sortOutputs()
    {
        List<OutputAnchor> list = new List<OutputAnchor>();
        List<FlowgraphOutput> atts = getOutputAttributes();
        // List.Sort is not stable, so anchors that share a type may swap their relative order.
        atts.Sort(CompareOutputsByType);
        foreach (FlowgraphOutput f in atts)
        {
            OutputAnchor anchor = getOutputByTitle(f.Title);
            if (anchor == null)
            {
                // addOutput appends to the old array, but that array is replaced at the end of
                // this method.
                anchor = addOutput(f.Title);
            }
            anchor.anchorType = f.Type;
            list.Add(anchor);
        }
        outputs = list.ToArray();
    }

    public void sortInputs()
    {
        List<InputAnchor> list = new List<InputAnchor>();
        List<FlowgraphInput> atts = getInputAttributes();
        atts.Sort(CompareInputsByType);
        foreach (FlowgraphInput f in atts)
        {
            InputAnchor anchor = getInputByTitle(f.Title);
            if (anchor == null)
            {
                anchor = addInput(f.Title);
            }
            anchor.anchorType = f.Type;
            list.Add(anchor);
        }
        inputs = list.ToArray();
    }

    /// <summary>
    /// Guarantees non-null anchor arrays so the add and lookup methods can iterate them, and
    /// mirrors title into the Unity object name.
    /// </summary>
    public virtual void init()
    {
        if (inputs == null)
        {
            inputs = new InputAnchor[0];
        }
        if (outputs == null)
        {
            outputs = new OutputAnchor[0];
        }
        name = title;
    }

    /// <summary>
    /// isRunning is the only state that the base start and end keep; subclasses override these to
    /// set up and finish a run.
    /// </summary>
    public virtual void start()
    {
        isRunning = true;
    }

    public virtual void update(float dt)
    {

    }

    public virtual void end()
    {
        isRunning = false;
    }

    /// <summary>
    /// By default this does a normal end; Execute overrides it to stop its child graph.
    /// </summary>
    public virtual void forceEnd()
    {
        end();
    }

    public virtual void inintializeForEditor()
    {
    }

    public virtual String Title
    {
        get
        {
            return title;
        }
    }

    /// <summary>
    /// Negative infinity is the base answer; nodes that track progress return a 0 to 1 fraction
    /// while running.
    /// </summary>
    public virtual float GetProgress()
    {
        return float.NegativeInfinity;
    }

    private void updateInEditMode(float dt)
    {
    }

    /// <summary>
    /// Copies editable settings from another node by field name. Only public, instance, serialized
    /// fields without HideInInspector are copied, and never the anchor arrays. Fields missing from
    /// the source are skipped, reference-type values end up shared between both nodes, and a field
    /// of a different type makes SetValue throw an ArgumentException.
    /// </summary>
    public void CopyFieldValuesFromNode(Node node)
    {
        if (node != null)
        {
            FieldInfo[] fields = this.GetType().GetFields();
            foreach (FieldInfo fi in fields)
            {
                if (!fi.IsPublic) continue;
                if (fi.IsStatic) continue;
                if (fi.IsNotSerialized) continue;

                object[] a = fi.GetCustomAttributes(typeof(HideInInspector), true);

                if (a.Length > 0) continue;
                if (fi.Name == "inputs") continue;
                if (fi.Name == "outputs") continue;
                FieldInfo fi2 = node.GetType().GetField(fi.Name);
                if (fi2 != null)
                {
                    fi.SetValue(this, fi2.GetValue(node));
                }
            }
        }
    }

    [HideInInspector]
    public Vector2 position;
    [HideInInspector]
    public Vector2 size;

    /// <summary>
    /// Filled by addInput, addOutput and the sort methods; init replaces a null array with an empty
    /// one.
    /// </summary>
    public InputAnchor[] inputs;
    public OutputAnchor[] outputs;

    /// <summary>
    /// Graph that contains this node; End and Restart act on it.
    /// </summary>
    public Graph graph;
    /// <summary>
    /// Marked NonSerialized, so it is never saved and reads false after loading.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public bool isRunning = false;
    [NonSerialized]
    [HideInInspector]
    public bool editorOnlyFoldOut = false;

    [HideInInspector]
    public bool stopOnSync = false;
}

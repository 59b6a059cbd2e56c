using System;

// Declares an input of a node class: its title (a sync input runs the node's method of that name) and its type.
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class FlowgraphInput : Attribute
{
    public FlowgraphInput(String title, AnchorType type)
    {
        Title = title;
        Type = type;
    }

    public String Title { get; private set; }
    public AnchorType Type { get; private set; }
}

// Declares an output of a node class: its title (the node fires it with SyncVia or sets its value) and its type.
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public class FlowgraphOutput : Attribute
{
    public FlowgraphOutput(String title, AnchorType type)
    {
        Title = title;
        Type = type;
    }

    public String Title { get; private set; }
    public AnchorType Type { get; private set; }
}

// Names a node class as the graph shows it (the title a new node gets); the colour of its header is for the editor.
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class FlowgraphNodeAttribute : Attribute
{
    public FlowgraphNodeAttribute(String title, String color = null)
    {
        Title = title;
    }

    public String Title { get; private set; }
}

using UnityEngine;
using System;
using System.Collections.Generic;
using flowgraph.nodes.common;
using flowgraph.nodes.data;

// This is the model class that represents a graph: its nodes (their anchors hold the links between them). A graph
// starts through its Start nodes of one sync name and, while it runs, updates its running nodes every frame.
[Serializable]
public class Graph : ScriptableObject
{
    public List<Node> nodes = new List<Node>();

    // the node that runs this graph as its child graph (Execute), if any
    [NonSerialized]
    [HideInInspector]
    public Node parentNode;
    [NonSerialized]
    [HideInInspector]
    public bool isRunning = false;

    public void startGraph(String syncName)
    {
        isRunning = true;
        foreach (Node n in nodes.ToArray())
        {
            if (n != null)
            {
                n.OnStarted();
            }
        }
        bool found = false;
        foreach (Node n in nodes.ToArray())
        {
            Start start = n as Start;
            if (start != null && start.SyncName == syncName)
            {
                found = true;
                if (!isRunning)
                {
                    break;
                }
                start.Sync();
            }
        }
        if (!found)
        {
            Debug.LogWarning(string.Format("Graph '{0}' has no start named {1}", name, syncName));
        }
    }

    public void update(float dt)
    {
        if (!isRunning)
        {
            return;
        }
        foreach (Node n in nodes.ToArray())
        {
            if (!isRunning)
            {
                break;
            }
            if (n != null && n.isRunning)
            {
                n.update(dt);
            }
        }
    }

    public void Stop()
    {
        foreach (Node n in nodes.ToArray())
        {
            if (n != null && n.isRunning)
            {
                n.forceEnd();
            }
        }
        isRunning = false;
    }

    // syncs the nodes of the given title through their input func
    public void syncNodes(String nodeTitle, String func)
    {
        bool found = false;
        foreach (Node n in nodes.ToArray())
        {
            if (n != null && n.title == nodeTitle)
            {
                found = true;
                n.SyncFrom(func);
            }
        }
        if (!found)
        {
            Debug.LogWarning(string.Format("Graph '{0}' has no node {1} to sync", name, nodeTitle));
        }
    }

    // gives the data nodes of the given title their value
    public void setDataValue(String dataTitle, object value)
    {
        bool found = false;
        foreach (Node n in nodes)
        {
            Data data = n as Data;
            if (data != null && data.title == dataTitle)
            {
                found = true;
                data.value = value;
            }
        }
        if (!found)
        {
            Debug.LogWarning(string.Format("Graph '{0}' has no data {1}", name, dataTitle));
        }
    }
}

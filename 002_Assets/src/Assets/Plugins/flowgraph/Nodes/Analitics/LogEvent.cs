/*
 * Analytics nodes that send events and timings through GoogleAnaliticsComponent.Instance, then
 * pass control straight on through their Sync output. The configurable nodes use their public
 * fields as defaults and overwrite a field from an input only when that input yields a non-null
 * value, so an overwritten field keeps the last input across later syncs. LogEventOnce also writes
 * a PlayerPrefs key, so its event is sent only while that key is absent.
 */
using UnityEngine;

namespace flowgraph.nodes.analitics
{
    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphOutput("Sync", AnchorType.Default)]
    [FlowgraphInput("label", AnchorType.String)]
    [FlowgraphInput("value", AnchorType.Integer)]
    [FlowgraphInput("action", AnchorType.String)]
    [FlowgraphInput("category", AnchorType.String)]
    [FlowgraphNode("LogEvent")]
    public class LogEvent : Node
    {
        /// <summary>
        /// Defaults set in the inspector; because these are fields, any value an input writes here
        /// stays for later syncs.
        /// </summary>
        public int value = 0;
        public string category = string.Empty;
        public string action = string.Empty;
        public string label = string.Empty;

        public void Sync()
        {
            // The input is read twice, once to test for null and once to fetch it; a non-string
            // value passes the test and then becomes null through getInputString.
            if (getInputValue("category", null) != null)
            {
                category = getInputString("category", string.Empty);
            }
            if (getInputValue("action", null) != null)
            {
                action = getInputString("action", string.Empty);
            }
            if (getInputValue("label", null) != null)
            {
                label = getInputString("label", string.Empty);
            }
            if (getInputValue("value", null) != null)
            {
                // The value input must carry a boxed int, or the cast inside getInputInt throws.
                value = getInputInt("value", 0);
            }
            GoogleAnaliticsComponent.Instance.LogEvent(category, action, label, value);
            SyncVia("Sync");
        }
    }

    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphOutput("Sync", AnchorType.Default)]
    [FlowgraphNode("LogEventGameStart")]
    public class LogEventGameStart : Node
    {
        public void Sync()
        {
            // Reports the build version through a LogEvent overload that takes three arguments.
            GoogleAnaliticsComponent.Instance.LogEvent("version", "game_version", PlayerInfo.sharedInstance.BuildVersion);
            SyncVia("Sync");
        }
    }

    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphInput("category", AnchorType.String)]
    [FlowgraphInput("action", AnchorType.String)]
    [FlowgraphInput("label", AnchorType.String)]
    [FlowgraphInput("value", AnchorType.Integer)]
    [FlowgraphOutput("Sync", AnchorType.Default)]
    [FlowgraphNode("LogEventOnce")]
    public class LogEventOnce : Node
    {
        /// <summary>
        /// A GUID picked when the node is created; as a public serialized field it is saved with
        /// the graph, so the same key is checked on every run. CopyFieldValuesFromNode copies it
        /// too, so a copied node shares the key and only one of the two nodes logs.
        /// </summary>
        public string logId = System.Guid.NewGuid().ToString();
        public int value = 0;
        public string category = string.Empty;
        public string action = string.Empty;
        public string label = string.Empty;

        public void Sync()
        {
            if (getInputValue("category", null) != null)
            {
                category = getInputString("category", string.Empty);
            }
            if (getInputValue("action", null) != null)
            {
                action = getInputString("action", string.Empty);
            }
            if (getInputValue("label", null) != null)
            {
                label = getInputString("label", string.Empty);
            }
            if (getInputValue("value", null) != null)
            {
                value = getInputInt("value", 0);
            }
            // Only the presence of the key matters, and the stored text just marks it. Control
            // still leaves through Sync when the event is skipped.
            if (!PlayerPrefs.HasKey(logId))
            {
                GoogleAnaliticsComponent.Instance.LogEvent(category, action, label, value);
                PlayerPrefs.SetString(logId, "done");
            }
            SyncVia("Sync");
        }
    }

    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphOutput("Sync", AnchorType.Default)]
    [FlowgraphNode("LogEventSystemInfo")]
    public class LogEventSystemInfo : Node
    {
        public void Sync()
        {
            // Sends eight tech_stats events, one per hardware property, each with its own LogEvent
            // call.
            GoogleAnaliticsComponent.Instance.LogEvent("tech_stats", "os_info", SystemInfo.operatingSystem);
            GoogleAnaliticsComponent.Instance.LogEvent("tech_stats", "device_model", SystemInfo.deviceModel);
            GoogleAnaliticsComponent.Instance.LogEvent("tech_stats", "graphics_device_name", SystemInfo.graphicsDeviceName);
            GoogleAnaliticsComponent.Instance.LogEvent("tech_stats", "graphics_device_vendor", SystemInfo.graphicsDeviceVendor);
            // Numeric properties are converted to strings to match the other calls.
            GoogleAnaliticsComponent.Instance.LogEvent("tech_stats", "graphics_device_shader_level", SystemInfo.graphicsShaderLevel.ToString());
            GoogleAnaliticsComponent.Instance.LogEvent("tech_stats", "graphics_device_version", SystemInfo.graphicsDeviceVersion);
            GoogleAnaliticsComponent.Instance.LogEvent("tech_stats", "device_cpu", SystemInfo.processorType);
            GoogleAnaliticsComponent.Instance.LogEvent("tech_stats", "ram_amount", SystemInfo.systemMemorySize.ToString());
            SyncVia("Sync");
        }
    }

    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphInput("category", AnchorType.String)]
    [FlowgraphInput("action", AnchorType.String)]
    [FlowgraphInput("label", AnchorType.String)]
    [FlowgraphInput("value", AnchorType.Integer)]
    [FlowgraphOutput("Sync", AnchorType.Default)]
    public class LogTiming : Node
    {
        public string category = string.Empty;
        public string action = string.Empty;
        public string label = string.Empty;
        public void Sync()
        {
            if (getInputValue("category", null) != null)
            {
                category = getInputString("category", string.Empty);
            }
            if (getInputValue("action", null) != null)
            {
                action = getInputString("action", string.Empty);
            }
            if (getInputValue("label", null) != null)
            {
                label = getInputString("label", string.Empty);
            }
            // Unlike the other values, value is a local variable read on every sync with no null
            // test, so an input that yields null logs an error, gives 0, and keeps no earlier
            // value.
            int value = getInputInt("value", 0);
            // The argument order differs from LogEvent: the number comes second.
            GoogleAnaliticsComponent.Instance.LogTiming(category, value, action, label);
            SyncVia("Sync");
        }
    }
}

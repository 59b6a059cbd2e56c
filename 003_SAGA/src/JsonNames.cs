// The JSON names DbBase, DbTable and their callers use beside SimpleJSON's own: a parsed node and a parsed array.
// Aliases, not subclasses: JSON.Parse builds SimpleJSON nodes, and "JSON.Parse(s) as JArray" must find a JSONArray.
global using JObject = SimpleJSON.JSONNode;
global using JArray = SimpleJSON.JSONArray;

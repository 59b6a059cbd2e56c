// Stands in for the game's server: the App42 custom code that CustomCodeService.RunJavaCode reaches. It plays none of
// the game's rules; the client parses and applies what it answers.
// - A call whose body has "mode" (the unified request: comma-separated mode numbers, plus "id" and the input fields) is
//   answered with one entry per mode, keyed by the mode number: the JSON document (object or array) kept for that mode in
//   the data folder (file <mode>.json, or <mode>.<any name>.json), or {} where none is kept.
// - Any other call (an older per-function request) is answered with the document named for the function (<function>.json), or {}.
// - server.json in the folder holds the rest: "saves": {"<save mode>": {"<input field>": "<document>"}} writes the field a save
//   mode sends into that document (same key), so a later load answers it; "errors": {"<mode or function>": <http status>}
//   makes a call carrying that mode or function fail with an App42Exception of that status.
// - An id already answered comes back as the repeated-request status 913, and changes nothing.
// SAGA_SERVER_DATA points at the data folder; by default it is ServerData beside the program (the sample for one player).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.shephertz.app42.paas.sdk.csharp;
using SimpleJSON;

namespace SagaServer
{
    public static class GameServer
    {
        public const int HTTP_STATUS_REPEAT = 913;

        static readonly object gate = new object();
        static readonly HashSet<string> answeredIds = new HashSet<string>();

        // every call received, in order: function name and body
        public static readonly List<KeyValuePair<string, JSONClass>> Calls = new List<KeyValuePair<string, JSONClass>>();

        public static string DataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("SAGA_SERVER_DATA");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "ServerData") : path;
            }
        }

        public static JSONClass Run(string function, string body)
        {
            JSONClass request = JSON.Parse(string.IsNullOrEmpty(body) ? "{}" : body) as JSONClass ?? new JSONClass();
            lock (gate)
            {
                Calls.Add(new KeyValuePair<string, JSONClass>(function, request));
                JSONClass settings = Document("server") as JSONClass ?? new JSONClass();
                Fail(settings, function);
                if (!request.m_Dict.ContainsKey("mode"))
                    return Document(function) as JSONClass ?? new JSONClass();

                string id = request["id"].Value;
                if (id.Length > 0 && answeredIds.Contains(id))
                    throw new App42Exception("Request " + id + " was already answered", HTTP_STATUS_REPEAT, HTTP_STATUS_REPEAT);

                string[] modes = request["mode"].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(m => m.Trim()).ToArray();
                foreach (string mode in modes)
                    Fail(settings, mode);

                foreach (string mode in modes)
                    Save(settings["saves"][mode] as JSONClass, request);

                JSONClass answer = new JSONClass();
                foreach (string mode in modes)
                    answer.Add(mode, Document(mode) ?? new JSONClass());
                if (id.Length > 0)
                    answeredIds.Add(id);
                return answer;
            }
        }

        static void Fail(JSONClass settings, string key)
        {
            JSONNode status = settings["errors"][key];
            if (status != null)
                throw new App42Exception("Server answered " + status.Value + " for " + key, status.AsInt, status.AsInt);
        }

        // the fields a save mode sends, each into the document the settings name for it
        static void Save(JSONClass fields, JSONClass request)
        {
            if (fields == null)
                return;
            foreach (KeyValuePair<string, JSONNode> field in fields.m_Dict)
            {
                if (!request.m_Dict.ContainsKey(field.Key))
                    continue;
                string name = field.Value.Value;
                JSONClass document = Document(name) as JSONClass ?? new JSONClass();
                document.Add(field.Key, request[field.Key]);
                Directory.CreateDirectory(DataPath);
                File.WriteAllText(DocumentFile(name) ?? Path.Combine(DataPath, name + ".json"), document.ToString());
            }
        }

        static string DocumentFile(string name)
        {
            if (!Directory.Exists(DataPath))
                return null;
            string exact = Path.Combine(DataPath, name + ".json");
            if (File.Exists(exact))
                return exact;
            return Directory.GetFiles(DataPath, name + ".*.json").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        static JSONNode Document(string name)
        {
            string file = DocumentFile(name);
            return file == null ? null : JSON.Parse(File.ReadAllText(file));
        }
    }
}

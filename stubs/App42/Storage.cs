// Stand-in for the App42 storage service: a small working document store. Each document is a JSON file
// <server data>/storage/<db>/<collection>/<doc id>.json in the game-server stand-in's data folder (SagaServer.GameServer.DataPath);
// finds read those files, an update writes one. Answers come on a worker thread, as App42 does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp.storage
{
    public class Storage : App42Response
    {
        public class JSONDocument
        {
            readonly string docId;
            readonly string jsonDoc;

            public JSONDocument(string docId, string jsonDoc)
            {
                this.docId = docId;
                this.jsonDoc = jsonDoc;
            }

            public string GetDocId()
            {
                return docId;
            }

            public string GetJsonDoc()
            {
                return jsonDoc;
            }
        }

        readonly IList<JSONDocument> jsonDocList;

        public Storage(IList<JSONDocument> jsonDocList) : base(jsonDocList.Count)
        {
            this.jsonDocList = jsonDocList;
        }

        public IList<JSONDocument> GetJsonDocList()
        {
            return jsonDocList;
        }
    }

    public class StorageService
    {
        // App42's answer when a find or an update matches no document
        const int HTTP_NOT_FOUND = 404;
        const int APP_DOCUMENT_NOT_FOUND = 2601;

        static readonly object gate = new object();

        internal StorageService()
        {
        }

        static string CollectionPath(string dbName, string collectionName)
        {
            return Path.Combine(SagaServer.GameServer.DataPath, "storage", dbName, collectionName);
        }

        // the collection's documents, ordered by id
        static List<Storage.JSONDocument> Documents(string dbName, string collectionName)
        {
            string folder = CollectionPath(dbName, collectionName);
            if (!Directory.Exists(folder))
                return new List<Storage.JSONDocument>();
            return Directory.GetFiles(folder, "*.json")
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new Storage.JSONDocument(Path.GetFileNameWithoutExtension(f), File.ReadAllText(f)))
                .ToList();
        }

        static App42Exception NotFound(string what)
        {
            return new App42Exception("No document found for " + what, HTTP_NOT_FOUND, APP_DOCUMENT_NOT_FOUND);
        }

        static Storage Found(List<Storage.JSONDocument> documents, string what)
        {
            if (documents.Count == 0)
                throw NotFound(what);
            return new Storage(documents);
        }

        public void FindAllDocumentsCount(string dbName, string collectionName, App42CallBack callBack)
        {
            Worker.Run(() =>
            {
                lock (gate)
                    return new App42Response(Documents(dbName, collectionName).Count);
            }, callBack);
        }

        public void FindAllDocuments(string dbName, string collectionName, int max, int offset, App42CallBack callBack)
        {
            Worker.Run(() =>
            {
                lock (gate)
                    return Found(Documents(dbName, collectionName).Skip(offset).Take(max).ToList(), collectionName);
            }, callBack);
        }

        public void FindDocumentById(string dbName, string collectionName, string docId, App42CallBack callBack)
        {
            Worker.Run(() =>
            {
                lock (gate)
                    return Found(Documents(dbName, collectionName).Where(d => d.GetDocId() == docId).ToList(), collectionName + " id " + docId);
            }, callBack);
        }

        public void FindDocumentByKeyValue(string dbName, string collectionName, string key, string value, App42CallBack callBack)
        {
            Worker.Run(() =>
            {
                lock (gate)
                    return Found(Documents(dbName, collectionName).Where(d =>
                    {
                        JSONClass doc = JSON.Parse(d.GetJsonDoc()) as JSONClass;
                        return doc != null && doc.m_Dict.ContainsKey(key) && doc[key].Value == value;
                    }).ToList(), collectionName + " " + key + " " + value);
            }, callBack);
        }

        public void UpdateDocumentByDocId(string dbName, string collectionName, string docId, string newJsonDoc, App42CallBack callBack)
        {
            Worker.Run(() =>
            {
                lock (gate)
                {
                    string file = Path.Combine(CollectionPath(dbName, collectionName), docId + ".json");
                    if (!File.Exists(file))
                        throw NotFound(collectionName + " id " + docId);
                    if (!(JSON.Parse(newJsonDoc) is JSONClass))
                        throw new App42Exception("Passed JSON string is not valid", 400, 1400);
                    File.WriteAllText(file, newJsonDoc);
                    return new Storage(new List<Storage.JSONDocument> { new Storage.JSONDocument(docId, newJsonDoc) });
                }
            }, callBack);
        }
    }
}

// Stands in for the App42 SDK's storage service (JSON documents and their ACLs): the documents live in App42Cloud.
using System;
using System.Collections.Generic;

namespace com.shephertz.app42.paas.sdk.csharp.storage
{
    public enum Permission { READ, WRITE }

    public class ACL
    {
        public string User;
        public Permission Permission;

        public ACL(string user, Permission permission)
        {
            User = user;
            Permission = permission;
        }
    }

    public class Storage
    {
        public class JSONDocument
        {
            internal string _docId;
            internal string _jsonDoc;
            internal HashSet<ACL> _acl;

            public string GetDocId() { return _docId; }
            public string GetJsonDoc() { return _jsonDoc; }
        }

        internal List<JSONDocument> _docs = new List<JSONDocument>();

        public IList<JSONDocument> GetJsonDocList() { return _docs; }
    }

    public class StorageService : App42Service
    {
        private HashSet<ACL> _aclList;

        private static void Answer(App42CallBack callBack, string dbName, string collectionName, Predicate<Storage.JSONDocument> match)
        {
            Storage answer = new Storage();
            answer._docs = App42Cloud.Collection(dbName, collectionName).FindAll(match);
            if (answer._docs.Count > 0)
                App42Cloud.Answer(callBack, answer);
            else
                App42Cloud.Fail(callBack, 404, 2601, "Not Found", "No document in collection '" + collectionName + "' of database '" + dbName + "' matches.");
        }

        public void SetAclList(HashSet<ACL> aclList)
        {
            _aclList = aclList;
        }

        public void InsertJSONDocument(string dbName, string collectionName, string json, App42CallBack callBack)
        {
            Storage.JSONDocument doc = new Storage.JSONDocument();
            // In this stub the document id is a new GUID made on the client, unlike the App42 SDK,
            // where the App42 server assigns the id of a stored document.
            doc._docId = Guid.NewGuid().ToString("N");
            doc._jsonDoc = json;
            doc._acl = _aclList;
            App42Cloud.Collection(dbName, collectionName).Add(doc);
            Answer(callBack, dbName, collectionName, d => d == doc);
        }

        public void FindAllDocuments(string dbName, string collectionName, App42CallBack callBack)
        {
            Answer(callBack, dbName, collectionName, d => true);
        }

        public void FindDocumentById(string dbName, string collectionName, string docId, App42CallBack callBack)
        {
            Answer(callBack, dbName, collectionName, d => d._docId == docId);
        }

        public void FindDocumentByKeyValue(string dbName, string collectionName, string key, string value, App42CallBack callBack)
        {
            Answer(callBack, dbName, collectionName, d => SimpleJSON.JSON.Parse(d._jsonDoc)[key].Value == value);
        }

        public void DeleteDocumentById(string dbName, string collectionName, string docId, App42CallBack callBack)
        {
            Answer(callBack, dbName, collectionName, d => d._docId == docId);
            App42Cloud.Collection(dbName, collectionName).RemoveAll(d => d._docId == docId);
        }

        public void UpdateDocumentByDocId(string dbName, string collectionName, string docId, string json, App42CallBack callBack)
        {
            App42Cloud.Collection(dbName, collectionName).ForEach(d => { if (d._docId == docId) d._jsonDoc = json; });
            Answer(callBack, dbName, collectionName, d => d._docId == docId);
        }
    }
}

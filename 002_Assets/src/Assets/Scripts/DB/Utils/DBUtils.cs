/*
 * Wraps requests to the App42 storage service on the "game_db" database. Calls are asynchronous:
 * each class passes itself, or an App42CallbackToDelegate, as the callback, and the next request
 * is issued from inside the previous result handler, so work runs as a chain of callbacks.
 * PopPagedCallback reads a whole collection page by page, and PopEntityCallback reads one document
 * by its "id" field. The giver classes load a player document, change it and write it back.
 * Failures in the giver chains are only written to GameConsole, and the static helpers return
 * nothing to their callers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Saga;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;

using SimpleJSON;

using Saga.Database;
using Saga.Database.Entities;


public class DbUtils
{
    /// <summary>
    /// Adapts App42's two-method callback to one delegate: success responses and exceptions both
    /// reach the same handler, so the handler has to tell them apart by type, as the giver classes
    /// do with "as Storage".
    /// </summary>
    public class App42CallbackToDelegate : App42CallBack {

    public delegate void OnResult(object result);

    public App42CallbackToDelegate(OnResult h)
    {
      this.handler = h;
    }
    /// <summary>
    /// Set in the constructor; more handlers can be attached with +=, and each receives the same
    /// object.
    /// </summary>
    public event OnResult handler;

    public void OnSuccess(object response)
    {
      if (handler != null)
        this.handler(response);
    }
    public void OnException(Exception ex)
    {
      if (handler != null)
        this.handler(ex);
    }

    }
    /// <summary>
    /// One instance serves as the callback for the count request and for every page request, so
    /// OnSuccess decides from documentsCount which reply it is handling. Pages are requested one
    /// after another, never in parallel.
    /// </summary>
    public class PopPagedCallback : App42CallBack
    {
        public class PageDataInfo
        {
            public JArray jarray;
            public int currentPage;
            public int totalPages;
            public int maxItems;
            public int documentsCount;
        }

        public delegate void OnResultSuccess(JArray result);
        public delegate void OnResultException(System.Exception exception);
        public delegate void OnStateChanged(string message, float value);

        public event OnResultSuccess handlerOnSuccess;
        public event OnResultException handlerOnException;
        public event OnStateChanged handlerOnState;

        protected PageDataInfo pageInfo;

        public string tableName = string.Empty;

        /// <summary>
        /// max is the page size and is used as a divisor, so it must be greater than zero.
        /// </summary>
        public PopPagedCallback(OnResultSuccess callbackOnSuccess, OnResultException callbackOnSException, OnStateChanged callbackOnState, string tableName, int max)
        {
            this.tableName = tableName;
            this.handlerOnSuccess = callbackOnSuccess;
            this.handlerOnException = callbackOnSException;
            this.handlerOnState = callbackOnState;
            this.pageInfo = new PageDataInfo();
            this.pageInfo.jarray = new JArray();
            this.pageInfo.currentPage = 0;
            this.pageInfo.totalPages = 0;
            this.pageInfo.documentsCount = 0;
            this.pageInfo.maxItems = max;
        }

        public void start()
        {
            this.requestCount();
        }

        protected void requestCount()
        {
            // Makes sure the Cloud client is set up before its storage service is used.
            if (!Cloud.IsInitialized())
            {
                Cloud.initialize("game_db", "YOUR_API_KEY", "YOUR_SECRET_KEY");
            }

            // The count request uses this same object as its callback, so its reply arrives in
            // OnSuccess.
            var storageService = Cloud.storageService;
            storageService.FindAllDocumentsCount("game_db", tableName, this);

            if (handlerOnState != null)
                handlerOnState("Requesting count...", 0f);
        }

        public void OnException(System.Exception ex)
        {
            if (handlerOnException != null)
                handlerOnException(ex);
        }
        public void OnSuccess(object response)
        {
            // A count of zero means this reply is the count response; a real zero count is
            // reported as an error and ends the chain there.
            if (this.pageInfo.documentsCount == 0)
            {
                //Get count
                App42Response app42Response = response as App42Response;
                if (app42Response != null)
                {
                    this.pageInfo.documentsCount = app42Response.GetTotalRecords();
                    if (this.pageInfo.documentsCount > 0)
                    {
                        // Ceiling division: 23 documents with max 10 give 23 / 10 = 2 pages; 2 *
                        // 10 = 20 is below 23, so a third page is added.
                        this.pageInfo.totalPages = this.pageInfo.documentsCount / this.pageInfo.maxItems;
                        
                        Int32 total = this.pageInfo.totalPages * this.pageInfo.maxItems;
                        
                        if (total < this.pageInfo.documentsCount)
                        {
                            this.pageInfo.totalPages++;
                        }
                        
                        this.pageInfo.currentPage = 0;
                    }
                    else
                    {
                        this.OnException(new System.Exception("No documents in the collection found!"));
                        return;
                    }
                }
                else
                {
                    this.OnException(new System.Exception("Cant retreive items count!"));
                    return;
                }
            }
            else
            {
                // A reply that is not a Storage adds nothing, yet the page is still counted as
                // done.
                Storage storage = response as Storage;
                if (storage != null)
                {
                    IList<Storage.JSONDocument> jsonDocList = storage.GetJsonDocList();
                    foreach (Storage.JSONDocument jsonDocument in jsonDocList)
                    {
                        // Each document's JSON text is parsed and appended, so the array keeps the
                        // order in which pages arrive.
                        JSONClass jsonData = JSON.Parse(jsonDocument.GetJsonDoc()) as JSONClass;
                        this.pageInfo.jarray.Add(jsonData);
                    }
                }

                this.pageInfo.currentPage++;

                // When every page has arrived the chain ends here; the "Complete" state is
                // reported only if a success handler is set.
                if (this.pageInfo.currentPage == this.pageInfo.totalPages)
                {
                    if (this.handlerOnSuccess != null)
                    {
                        if (this.handlerOnState != null)
                            this.handlerOnState("Complete", 1f);

                        this.handlerOnSuccess(this.pageInfo.jarray);
                    }

                    return;
                }
            }

            // Progress is pages done over total pages: after the count reply of a three-page read
            // it is 0 / 3 at 0, and after the first page 1 / 3 at about 0.33.
            if (this.handlerOnState != null)
                this.handlerOnState(string.Format("Requesting page {0} / {1}", pageInfo.currentPage, pageInfo.totalPages), (float)pageInfo.currentPage / (float)pageInfo.totalPages);

            var storageService = Cloud.storageService;

            // The offset skips the pages already read: page index 2 with max 10 starts at document
            // 20.
            storageService.FindAllDocuments("game_db", 
                                            tableName, 
                                            this.pageInfo.maxItems,
                                            this.pageInfo.currentPage * this.pageInfo.maxItems, this);
        }
    }

    /// <summary>
    /// Fetches the documents whose "id" field equals entityId and passes the first one, parsed to a
    /// JSONClass, to the success handler. A success reply that is not a Storage calls no handler.
    /// </summary>
    public class PopEntityCallback : App42CallBack
    {
        public delegate void OnResultSuccess(JSONClass result);
        public delegate void OnResultException(System.Exception exception);

        public event OnResultSuccess handlerOnSuccess;
        public event OnResultException handlerOnException;

        public string tableName = string.Empty;
        public string entityId = string.Empty;

        public PopEntityCallback(OnResultSuccess callbackOnSuccess, OnResultException callbackOnSException, string tableName, string entityId)
        {
            this.tableName = tableName;
            this.entityId = entityId;
            this.handlerOnSuccess = callbackOnSuccess;
            this.handlerOnException = callbackOnSException;
        }

        public void start()
        {
            var storageService = Cloud.storageService;            
            storageService.FindDocumentByKeyValue("game_db", tableName, "id", entityId, this);
        }

        public void OnException(System.Exception ex)
        {
            if (handlerOnException != null)
                handlerOnException(ex);
        }
        public void OnSuccess(object response)
        {            
            Storage storage = response as Storage;
            if (storage != null)
            {
                IList<Storage.JSONDocument> jsonDocList = storage.GetJsonDocList();
                JSONClass jsonData = JSON.Parse(jsonDocList[0].GetJsonDoc()) as JSONClass;

                if (this.handlerOnSuccess != null)
                    this.handlerOnSuccess(jsonData);
            }
        }
    }

    /// <summary>
    /// Adds gems to a player by reading the player document by its document id, raising Gems by
    /// count and writing the whole player back with ToString. The constructor starts the request,
    /// so Give only has to construct.
    /// </summary>
    public class GemsGiver
    {
        string pid = null;
        int count = 0;

        Storage storage;
        Player player;

        public GemsGiver(string pid, int count)
        {
            this.pid = pid;
            this.count = count;
            this.request();
        }

        public static GemsGiver Give(string pid, int count)
        {
            GemsGiver iGiver = new GemsGiver(pid, count);
            return iGiver;
        }

        public void request()
        {
            Cloud.storageService.FindDocumentById("game_db",
                                                  "players",
                                                  pid,
                                                  new App42CallbackToDelegate(OnPlayerResult));
        }

        /// <summary>
        /// Accepts a string message or an exception from the callback adapter; anything else is
        /// logged as an unknown error.
        /// </summary>
        void OnError(object result)
        {
            if (result is string)
                GameConsole.WriteLine(result as string);
            else if (result is Exception)
                GameConsole.WriteLine((result as Exception).Message);
            else
                GameConsole.WriteLine("Unknown error!");
        }

        void OnPlayerResult(object result)
        {
            // A Storage means success; any other result, such as an exception, goes to OnError.
            this.storage = result as Storage;
            if (this.storage != null)
            {
                player = SagaRequest.deserializeResult<Player>(this.storage);

                // count is added as given, so a negative count lowers the gems.
                player.Gems += this.count;

                Cloud.storageService.UpdateDocumentByDocId("game_db", 
                                                           "players", 
                                                           pid, 
                                                           player.ToString(),
                                                           new App42CallbackToDelegate(OnPlayerUpdated));

            }
            else
            {
                OnError(result);
            }
        }

        void OnPlayerUpdated(object result)
        {
            storage = result as Storage;
            if (storage != null)
            {
                GameConsole.WriteLine("Gems(s) added :)");
            }
            else
            {
                OnError(result);
            }
        }
    }

    /// <summary>
    /// Switches the local game to another existing player. The player document is found by its
    /// "name" field, which holds the Base64 of the name's UTF-8 bytes, so the lookup encodes the
    /// name the same way: "Ann" becomes "QW5u".
    /// </summary>
    public class ChangePlayer
    {
        string pname = null;

        Storage storage;
        Player player;

        public ChangePlayer(string playerName)
        {
            this.pname = playerName;
            request();
        }

        public static ChangePlayer ChangeWithName(string playerName)
        {
            ChangePlayer iGiver = new ChangePlayer(playerName);
            return iGiver;
        }

        public void request()
        {
            string encodedName = Convert.ToBase64String(Encoding.UTF8.GetBytes(this.pname));

            Cloud.storageService.FindDocumentByKeyValue("game_db",
                                                  "players", "name", encodedName,
                                                  new App42CallbackToDelegate(OnPlayerResult));
        }

        void OnError(object result)
        {
            if (result is string)
                GameConsole.WriteLine(result as string);
            else if (result is Exception)
                GameConsole.WriteLine((result as Exception).Message);
            else
                GameConsole.WriteLine("Unknown error!");
        }

        void OnPlayerResult(object result)
        {
            this.storage = result as Storage;
            if (this.storage != null)
            {
                player = SagaRequest.deserializeResult<Player>(this.storage);

                string pid = SagaRequest.getDocId(this.storage);

                // The steps run in this order: local player data is cleared before the new ids and
                // name are set, the tutorial is marked finished, and only then is everything saved
                // and the Login scene loaded.
                if (String.IsNullOrEmpty(pid) == false)
                {
                    PlayerInfo.sharedInstance.Clear();
                    PlayerInfo.sharedInstance.playerId = pid;
                    PlayerInfo.sharedInstance.userId = player.Id;
                    PlayerInfo.sharedInstance.userName = this.pname;

                    TutorialManager.Instance.SkipToStep(TutorialStep.State_Finished);

                    PlayerInfo.sharedInstance.Save();

                    GameConsole.LogWarningFormat("Player with name {0}; PID: {1}; LEVEL: {2}", this.pname, pid, player.Level);

                    SceneManager.sharedManager.changeScene(SceneIDs.Login, null);
                }
                else
                {
                    OnError("Invalid player document id");
                }
            }
            else
            {
                OnError(result);
            }
        }
    }

    /// <summary>
    /// Adds items to a player's bag through up to four chained requests. The player document gives
    /// InventoryDocId, and that bag document is read from "pitems". A title id is first resolved to
    /// an item through the "items" collection's "tid" field, and then the updated bag is written
    /// back.
    /// </summary>
    public class ItemGiver
    {
        string pid = null;
        string itemId = null;
        int count = 0;
        bool isTitle = false;

        Storage storage;
        Player player;
        PlayerBagInfo playerBagInfo;
        Item item;

        public ItemGiver(string pid, string itemId, int count, bool isTitle)
        {
            this.isTitle = isTitle;
            this.pid = pid;
            this.itemId = itemId;
            this.count = count;
            request();
        }

        public static ItemGiver GiveByTitleId(string pid, string itemTitleId, int count)
        {
            ItemGiver iGiver = new ItemGiver(pid, itemTitleId, count, true);
            return iGiver;
        }

        public static ItemGiver GiveByItemId(string pid, string itemId, int count)
        {
            ItemGiver iGiver = new ItemGiver(pid, itemId, count, false);
            return iGiver;
        }

        /// <summary>
        /// Запрашивает Итем да записывает в игрока
        /// </summary>
        public void request()
        {
            Cloud.storageService.FindDocumentById( "game_db",
                                                  "players",
                                                  pid, 
                                                  new App42CallbackToDelegate(OnPlayerResult));
        }

        void OnError(object result)
        {
            if (result is string)
                GameConsole.WriteLine(result as string);
            else if (result is Exception)
                GameConsole.WriteLine((result as Exception).Message);
            else
                GameConsole.WriteLine("Unknown error!");
        }

        void OnPlayerResult(object result)
        {
            this.storage = result as Storage;
            if (this.storage != null)
            {
                // Kept on the instance because OnBagResult and OnItemResult need its
                // InventoryDocId for the write.
                this.player = SagaRequest.deserializeResult<Player>(this.storage);                

                Cloud.storageService.FindDocumentById("game_db",
                                                      "pitems",
                                                      this.player.InventoryDocId,
                                                      new App42CallbackToDelegate(OnBagResult));
            }
            else
            {
                OnError(result);
            }
        }

        void OnBagResult(object result)
        {
            this.storage = result as Storage;
            if (this.storage != null)
            {
                playerBagInfo = SagaRequest.deserializeResult<PlayerBagInfo>(this.storage);

                // An item id is used as the bag key directly; a title id needs the extra lookup to
                // find the item's Id.
                if (!this.isTitle)
                {
                    playerBagInfo.items.AddItem(this.itemId, this.count);
                    Cloud.storageService.UpdateDocumentByDocId("game_db","pitems",player.InventoryDocId,playerBagInfo.ToString(),new App42CallbackToDelegate(OnBagUpdated));
                }
                else
                {
                    Cloud.storageService.FindDocumentByKeyValue("game_db",
                                                                "items",
                                                                "tid", 
                                                                this.itemId,
                                                                new App42CallbackToDelegate(OnItemResult));
                }
            }
            else
            {
                OnError(result);
            }
        }

        void OnItemResult(object result)
        {
            storage = result as Storage;
            if (storage != null)
            {
                item = SagaRequest.deserializeResult<Item>(storage);

                // The item's Id is turned into a string so both paths add to the bag with the same
                // kind of key.
                playerBagInfo.items.AddItem(this.item.Id.ToString(), this.count);
                Cloud.storageService.UpdateDocumentByDocId("game_db", "pitems", player.InventoryDocId, playerBagInfo.ToString(), new App42CallbackToDelegate(OnBagUpdated));
            }
            else
            {
                OnError(result);
            }
        }

        void OnBagUpdated(object result)
        {
            storage = result as Storage;
            if (storage != null)
            {
                GameConsole.WriteLine("Item(s) added :)");
            }
            else
            {
                OnError(result);
            }
        }
    }

    /// <summary>
    /// The item name is turned into a title id through the language asset; when none is found, null
    /// is passed on as the title id.
    /// </summary>
    public static void giveItemWithNameTo(string pid, string itemName, int count)
    {
        string titleId = DbUtils.findStringIdByText(itemName);

        DbUtils.giveItemWithTitleIdTo(pid, titleId, count);
    }

    public static void giveItemWithIdTo(string pid, string itemId, int count)
    {

    }

    public static void giveItemWithTitleIdTo(string pid, string itemTitleId, int count)
    {
        DbUtils.ItemGiver.GiveByTitleId(pid, itemTitleId, count);
    }

    /// <summary>
    /// Starts the gem chain and returns at once; the outcome shows only in GameConsole.
    /// </summary>
    public static void giveGemsTo(string pid, int count)
    {
        DbUtils.GemsGiver.Give(pid, count);   
    }

    /// <summary>
    /// Returns null for null or empty text and for a lookup that yields null or empty, so callers
    /// never receive an empty string.
    /// </summary>
    public static string findStringIdByText(string text)
    {
        if (String.IsNullOrEmpty(text) == false)        
        {
            string titleId = LanguageAsset.Instance.findId(text);
            if (String.IsNullOrEmpty(titleId) == false)
            {
                return titleId;
            }
        }
        
        return null;
    }
}

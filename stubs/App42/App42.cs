// Stand-in for the App42 SDK core (ShepHertz BaaS): ServiceAPI, the callback interface, App42Exception and App42Response.
// Nothing goes over a network: the services it builds hand each call in-process to the game-server stand-in
// (SagaServer.GameServer) or to its document store, and call back on a worker thread, as App42 does.
using System;
using System.Threading;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public interface App42CallBack
    {
        void OnSuccess(object response);
        void OnException(Exception ex);
    }

    public class App42Exception : Exception
    {
        readonly int httpErrorCode;
        readonly int appErrorCode;

        public App42Exception(string detailMessage, int httpErrorCode, int appErrorCode) : base(detailMessage)
        {
            this.httpErrorCode = httpErrorCode;
            this.appErrorCode = appErrorCode;
        }

        public int GetHttpErrorCode()
        {
            return httpErrorCode;
        }

        public int GetAppErrorCode()
        {
            return appErrorCode;
        }
    }

    public class App42Response
    {
        int totalRecords;

        public App42Response(int totalRecords)
        {
            this.totalRecords = totalRecords;
        }

        public int GetTotalRecords()
        {
            return totalRecords;
        }
    }

    public class ServiceAPI
    {
        public ServiceAPI(string apiKey, string secretKey)
        {
            if (string.IsNullOrEmpty(apiKey))
                throw new App42Exception("ApiKey parameter can not be null or blank", 400, 1400);
            if (string.IsNullOrEmpty(secretKey))
                throw new App42Exception("SecretKey parameter can not be null or blank", 400, 1400);
        }

        public storage.StorageService BuildStorageService()
        {
            return new storage.StorageService();
        }

        public customcode.CustomCodeService BuildCustomCodeService()
        {
            return new customcode.CustomCodeService();
        }
    }

    // How every service answers: the work runs on a pool thread and its result (or App42Exception) goes to the callback there.
    internal static class Worker
    {
        public static void Run(Func<object> work, App42CallBack callBack)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                object response = null;
                Exception error = null;
                try
                {
                    response = work();
                }
                catch (Exception e)
                {
                    error = e as App42Exception ?? new App42Exception(e.Message, 500, 1500);
                }
                if (callBack == null)
                    return;
                try
                {
                    if (error != null)
                        callBack.OnException(error);
                    else
                        callBack.OnSuccess(response);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            });
        }
    }
}

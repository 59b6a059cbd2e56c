using UnityEngine;
using System;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.customcode;
using com.shephertz.app42.paas.sdk.csharp.storage;

using SimpleJSON;

#if UNITY_ANDROID && !UNITY_BLACKBERRY
#endif

namespace flowgraph.nodes.cloud
{
    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphOutput("OnSuccess", AnchorType.Event)]
    [FlowgraphOutput("OnFailed", AnchorType.Event)]
    [FlowgraphInput("apiKey", AnchorType.String)]
    [FlowgraphInput("secretKey", AnchorType.String)]
    [FlowgraphNode("Init")]
    public class App42Cloud : Node
    {
        public static ServiceAPI api = null;
        public static StorageService storageService;
        public static CustomCodeService codeService;

        public void Sync()
        {
            try
            {
                api = new ServiceAPI(getInputString("apiKey", string.Empty), getInputString("secretKey", string.Empty));
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                SyncVia("OnFailed");
                return;
            }
            storageService = api.BuildStorageService();
            codeService = api.BuildCustomCodeService();
            SyncVia("OnSuccess");
        }
    }

    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphOutput("OnSuccess", AnchorType.Event)]
    [FlowgraphOutput("OnFailed", AnchorType.Event)]
    [FlowgraphInput("json", AnchorType.String)]
    [FlowgraphOutput("Result", AnchorType.Other)]
    [FlowgraphNode("RunCode")]
    public class RunCode : Node, App42CallBack
    {
        public string Function;
        public float ConnectionTimeout = 5;
        [NonSerialized]
        [HideInInspector]
        public float timeElapsed = 0;

        public void Sync()
        {
            timeElapsed = 0;
            JSONClass json = JObject.Parse(getInputString("json", "{}")) as JSONClass;
            App42Cloud.codeService.RunJavaCode(Function, json, (App42CallBack)this);
            start();
        }

        public override void update(float dt)
        {
            base.update(dt);
            if (isRunning)
            {
                timeElapsed += dt;
                if (timeElapsed >= ConnectionTimeout)
                {
                    end();
                    SyncVia("OnFailed");
                }
            }
        }

        public override float GetProgress()
        {
            return Mathf.Clamp01(timeElapsed / ConnectionTimeout);
        }

        public void OnSuccess(object response)
        {
            if (isRunning)
            {
                if (response != null)
                {
                    setValue("Result", response);
                    end();
                    SyncVia("OnSuccess");
                }
            }
        }

        public void OnException(System.Exception exeption)
        {
            if (isRunning)
            {
                end();
                SyncVia("OnFailed");
            }
        }
    }

    [Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphOutput("OnHaveInternet", AnchorType.Event)]
    public class WaitForInternet : Node
    {
        public void Sync()
        {
            start();
        }

        public override void update(float dt)
        {
            base.update(dt);
            if (isRunning)
            {
                if (InternetChecker.InternetAvaible)
                {
                    end();
                    SyncVia("OnHaveInternet");
                }
            }
        }
    }
}

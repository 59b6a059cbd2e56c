// Stand-in for the App42 custom code service: RunJavaCode hands the call in-process to the game-server stand-in
// (SagaServer.GameServer) and answers its JSON object, or its App42Exception, on a worker thread.
using SimpleJSON;

namespace com.shephertz.app42.paas.sdk.csharp.customcode
{
    public class CustomCodeService
    {
        internal CustomCodeService()
        {
        }

        public void RunJavaCode(string name, JSONClass jsonBody, App42CallBack requestCallback)
        {
            string body = jsonBody == null ? "{}" : jsonBody.ToString();
            Worker.Run(() => SagaServer.GameServer.Run(name, body), requestCallback);
        }
    }
}

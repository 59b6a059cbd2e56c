/*
 * Describes the answer to a register request: user name, user id, player id and an error message.
 * Each is a string read from the JSON key in its Db attribute, and all start null.
 */
using System.ComponentModel;
using Saga;
using Saga.Database;
using SimpleJSON;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;

public class RequestRegister
{
    [TypeConverter(typeof(JSONClassConverter<RegisterResult>))]
    public class RegisterResult : DbBase
    {
        public RegisterResult()
        {
        }
        [Db("userName")]
        public string UserName { get; set; }
        [Db("uid")]
        public string UserId { get; set; }
        [Db("pid")]
        public string PlayerId { get; set; }
        [Db("err")]
        public string ErrorMessage { get; set; }
    }
}

/*
 * Holds server-wide settings in one entity: construction sets its Id to "guid_server",
 * ServerVersion to 0.01 and DefaultPlayerId to an empty string.
 */
using System.ComponentModel;
using Saga.Security;
using Saga.Database;

namespace Saga.Database.Entities
{
    [TypeConverter(typeof(JSONClassConverter<Server>))]
    public class Server : DbEntity
    {
        [Db("def_player_id")]
        public string DefaultPlayerId { get; set; }
        [Db("server_version")]
        public float ServerVersion { get; set; }

        public Server()
        {
            Id = (SafeString)"guid_server";
            ServerVersion = 0.01f;
            DefaultPlayerId = "";
        }
    }

}
